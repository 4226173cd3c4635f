/*
 * Shows a dialog for setting or changing the user's birth date and sends the chosen date to the
 * server. On load it picks the title from whether an existing date was passed in, caps the picker
 * at today, subscribes to a close event, and finds the picker's inner text boxes, which are used
 * both to read the typed date and to show errors. The confirm button runs UpdateUserBirDate. It
 * checks the text and lets only one request run at a time. On success it publishes UpdateUserInfo,
 * shows a success dialog and closes. Failures and picker parse errors go through
 * SetDatePickerErrormsg.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using PetService.Http;
using PetService.Http.Setting;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PetDesktopApp.Views.Popup
{
    /// <summary>
    /// UserBirDateSetPopup.xaml 的交互逻辑
    /// </summary>
    public partial class UserBirDateSetPopup : DialogWindow
    {
        /// <summary>
        /// StringInfo holds the current birth date text and is empty when none is set yet;
        /// Parentwnd owns the success dialog.
        /// </summary>
        SetViewModel.WndAddStringInfoClass wndaddinfo;
        /// <summary>
        /// Set while the update request is awaited, so repeated confirm clicks show a wait message
        /// instead of sending again.
        /// </summary>
        private bool IsRequest = false;

        /// <summary>
        /// Template parts of SetDatePicker are found lazily because they exist only after the
        /// control template has been applied.
        /// </summary>
        private DatePickerTextBox datePickerTextBox { get; set; }
        private TextBox datePickerTextBoxTemplate { get; set; }
        public UserBirDateSetPopup(SetViewModel.WndAddStringInfoClass wndaddstring)
        {
            InitializeComponent();
            wndaddinfo = wndaddstring;
            Loaded += UserBirDateSetPopup_Loaded;
            Closing += UserBirDateSetPopup_Closing;
        }

        private void UserBirDateSetPopup_Loaded(object? sender, RoutedEventArgs e)
        {
            // An empty StringInfo means there is no birthday yet, so the title reads as setting
            // rather than modifying.
            if (string.IsNullOrEmpty(wndaddinfo.StringInfo))
            {
                UserBorDateSetTitle.Text = Assets.LanguageSourse.Language.SetABirthday;
            }
            else
            {
                UserBorDateSetTitle.Text = Assets.LanguageSourse.Language.ModifyBirthdays;
            }
            SetDatePicker.Text = wndaddinfo.StringInfo;
            // Future dates cannot be picked in the calendar.
            SetDatePicker.DisplayDateEnd = DateTime.Today;
            // Lets another part of the app close this dialog; the handler is removed again in
            // Closing.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(UpdateCancelcmd, ThreadOption.UIThread);
            if (datePickerTextBox is null)
            {
                // The inner text box is found by its template part name, and then its own
                // PART_TemplateTextBox; the second lookup relies on the first.
                datePickerTextBox = (DatePickerTextBox)((System.Windows.Controls.Control)SetDatePicker).Template.FindName("PART_TextBox", SetDatePicker);
            }
            if (datePickerTextBoxTemplate is null)
            {
                datePickerTextBoxTemplate = (TextBox)((System.Windows.Controls.Control)datePickerTextBox).Template.FindName("PART_TemplateTextBox", datePickerTextBox);
            }
        }
        private void UserBirDateSetPopup_Closing(object? sender, CancelEventArgs e)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(UpdateCancelcmd);
        }
        private void UpdateCancelcmd()
        {
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateUserBirDate();
        }

        /// <summary>
        /// Shows msg as a validation error on the inner text box by marking its Text binding
        /// invalid; clearing first leaves only one error at a time. Any failure, including missing
        /// template parts, is logged and reported instead of being thrown to the caller.
        /// </summary>
        private void SetDatePickerErrormsg(string msg)
        {
            try
            {
                if (datePickerTextBox is null)
                {
                    datePickerTextBox = (DatePickerTextBox)((System.Windows.Controls.Control)SetDatePicker).Template.FindName("PART_TextBox", SetDatePicker);
                }
                if (datePickerTextBoxTemplate is null)
                {
                    datePickerTextBoxTemplate = (TextBox)((System.Windows.Controls.Control)datePickerTextBox).Template.FindName("PART_TemplateTextBox", datePickerTextBox);
                }
                if (datePickerTextBoxTemplate is not null && datePickerTextBox is not null)
                {
                    ValidationError errorvm = new(new ExceptionValidationRule(), datePickerTextBoxTemplate)
                    {
                        ErrorContent = msg
                    };
                    Validation.ClearInvalid(datePickerTextBoxTemplate.GetBindingExpression(TextBox.TextProperty));
                    Validation.MarkInvalid(datePickerTextBoxTemplate.GetBindingExpression(TextBox.TextProperty), errorvm);
                }
                else
                {
                    // Thrown only to send this case into the logging below.
                    throw new Exception("datePickerTextBox or datePickerTextBoxTemplate is null");
                }
            }
            catch (Exception er)
            {
                LogUtil.LogError("SetDatePickerErrormsg Error:" + er.ToString());
                VolcDataRequestManager.Instance.Post(VolcEvents.SetDateError, new Newtonsoft.Json.Linq.JObject()
                {
                    ["error_msg"] = er.ToString()
                });
            }

        }
        private async void UpdateUserBirDate()
        {
            // Checks run in order: empty text, then exact yyyy-MM-dd format in the invariant
            // culture ("2000-01-31" passes, "2000/1/31" fails), then the in-flight guard; each
            // failure shows its message and stops.
            if (string.IsNullOrEmpty(datePickerTextBoxTemplate.Text))
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    SetDatePickerErrormsg(Assets.LanguageSourse.Language.PleaseEnterYourDateOfBirth);
                });
                return;
            }
            if (!DateTime.TryParseExact(datePickerTextBoxTemplate.Text, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    SetDatePickerErrormsg(Assets.LanguageSourse.Language.PleaseEnterTheCorrectDateOfBirth);
                });
                return;
            }
            if (IsRequest)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    SetDatePickerErrormsg(Assets.LanguageSourse.Language.TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou);
                });
                return;
            }
            IsRequest = true;
            // The text is converted to a date and formatted again as yyyy-MM-dd before it is sent.
            var res = await UpdateAccountRequest.UpdateUserBirDateInterface(Convert.ToDateTime(datePickerTextBoxTemplate.Text).ToString("yyyy-MM-dd"));
            IsRequest = false;
            // Success needs a response with ErrorCode 0; a null response or any other code falls
            // through to the failure message.
            if (res is not null && res.ErrorCode == 0)
            {
                string DisplayText = string.Empty;
                if (string.IsNullOrEmpty(wndaddinfo.StringInfo))
                {
                    DisplayText = Assets.LanguageSourse.Language.TheSetupWasSuccessful;
                }
                else
                {
                    DisplayText = Assets.LanguageSourse.Language.TheModificationWasSuccessful;
                }
                // The refresh event is published before the success dialog opens over the parent
                // window, and this dialog closes last.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    //发送补登成功的回调
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateUserInfo>().Publish();
                    ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow()
                    {
                        window = wndaddinfo.Parentwnd,
                        stringInfo = DisplayText
                    });
                    Close();
                });

                return;
            }
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // A null response leaves nothing after the colon.
                SetDatePickerErrormsg(Assets.LanguageSourse.Language.FailedToSetDateOfBirth + ":" + res?.ErrorMessage);
            });
        }

        /// <summary>
        /// Raised when the picker cannot parse the typed text; it shows the same wrong-date message
        /// as the format check.
        /// </summary>
        private void SetDatePicker_DateValidationError(object? sender, DatePickerDateValidationErrorEventArgs e)
        {
            SetDatePickerErrormsg(Assets.LanguageSourse.Language.PleaseEnterTheCorrectDateOfBirth);
        }
    }
}
