/*
 * Collects a user's name, gender and birthday in a popup and sends each one to the account service
 * as soon as it is chosen. A checked radio button sends its Tag as the gender id, a newly picked
 * date sends the birthday, and the confirm button validates the name and then sends it. Errors
 * appear as WPF validation marks on the name box and on the DatePicker's inner text box, or as
 * text in SetSexError. While the popup is open, the main window's settings page is blocked.
 * Closing the popup unblocks it, and a successful name update is what closes the popup.
 */
using FluentValidation.Results;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using PetDesktopApp.ViewModels.Popup.POpup;
using PetService.Http.Setting;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Popup;

public partial class UserInfoCollectionPopup : DialogWindow
{
    /// <summary>
    /// Each flag is true only while its update request is awaited. A second call during that time
    /// shows a wait message but still sends its own request.
    /// </summary>
    private bool IsUseNameRequest { get; set; } = false;
    private bool IsSexRequest { get; set; } = false;
    private bool IsBirRequest { get; set; } = false;

    /// <summary>
    /// Created in Loaded, so SureBtn_Click relies on the window having loaded first.
    /// </summary>
    public UsernameInUserInfoCollectionValidator validator;

    // DatePicker的文本框，用于设置错误信息
    private System.Windows.Controls.Primitives.DatePickerTextBox? datePickerTextBox {get;set;} = null;
    /// <summary>
    /// Inner text box found inside PART_TextBox's template. Error marks go on its Text binding
    /// expression, and its Text shows the chosen date.
    /// </summary>
    private TextBox? datePickerTextBoxTemplate { get; set; }

    public UserInfoCollectionPopup(string username)
    {
        InitializeComponent();
        //为UserName文本框设置内容
        this.UserNameTextBox.Text = username;

        // Template parts can only be looked up once the window has loaded, so the lookup waits for
        // Loaded.
        this.Loaded += UserInfoCollectionPopup_Loaded;
        this.Closed += UserInfoCollectionPopup_Closed;
    }

    private void UserInfoCollectionPopup_Loaded(object sender, RoutedEventArgs e)
    {
        // Both parts are cached here; SetDatePickerErrorMsg repeats the lookup in case it runs
        // first.
        if (datePickerTextBox == null)
        {
            datePickerTextBox = (System.Windows.Controls.Primitives.DatePickerTextBox)this.SetDatePicker.Template.FindName("PART_TextBox", this.SetDatePicker);
        }
        if (datePickerTextBoxTemplate is null)
        {
            this.datePickerTextBoxTemplate = (TextBox)this.datePickerTextBox.Template.FindName("PART_TemplateTextBox", this.datePickerTextBox);
        }

        // Dates after today cannot be picked in the calendar.
        this.SetDatePicker.DisplayDateEnd = DateTime.Today;

        //禁止SetPage打开
        Global.Container.Resolve<MainWindowViewModel>().CanOpenSetPage = false;

        this.validator = new UsernameInUserInfoCollectionValidator();
    }

    private void UserInfoCollectionPopup_Closed(object? sender, EventArgs e)
    {
        // Paired with Loaded so the settings page is usable again however the window closes.
        Global.Container.Resolve<MainWindowViewModel>().CanOpenSetPage = true;
    }

    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
        // 获取当前触发事件的 RadioButton
        RadioButton selectedRadioButton = sender as RadioButton;
        if (selectedRadioButton == null) return;

        //获取RadioButton的tag
        int tag = Convert.ToInt32(selectedRadioButton.Tag);
        // The Tag is passed as the gender id with no range check; a non-numeric Tag makes
        // Convert.ToInt32 throw.
        SetUserSex(tag);
    }

    #region 设置生日
    //如果日期选择器输入为空会触发报错
    private void SetDatePicker_DateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
    {
        // Raised when the typed text cannot be parsed as a date, and the message is placed on the
        // inner text box.
        SetDatePickerErrorMsg(Assets.LanguageSourse.Language.PleaseEnterTheCorrectDateOfBirth);
    }

    private void SetDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        // Removes any earlier date error before the new value is handled.
        Validation.ClearInvalid(datePickerTextBoxTemplate.GetBindingExpression(TextBox.TextProperty));

        DatePicker? d = sender as DatePicker;
        if (d is null) return;
        // A cleared selection sends nothing.
        if (d.SelectedDate == null) return;

        DateTime birthday = d.SelectedDate.Value;
        if (string.IsNullOrEmpty(birthday.ToString()))
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SetDatePickerErrorMsg(Assets.LanguageSourse.Language.PleaseEnterYourDateOfBirth);
            });
            return;
        }
        if (!DateTime.TryParse(birthday.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out birthday))
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SetDatePickerErrorMsg(Assets.LanguageSourse.Language.PleaseEnterTheCorrectDateOfBirth);
            });
            return;
        }

        //重复状态拦截
        if (birthday.ToString("yyyy-MM-dd") == this.SelectedDate)
        {
            // Picking the same day again stops here with no request: after picking 2000-05-01
            // once, SelectedDate holds "2000-05-01" and a second pick of that day matches it.
            return;
        }

        //设置文本框的内容
        datePickerTextBoxTemplate.Text = birthday.ToString("yyyy-MM-dd");

        //更新上一个状态
        this.SelectedDate = Convert.ToDateTime(datePickerTextBoxTemplate.Text).ToString("yyyy-MM-dd");

        // SelectedDate is stored before the request is made, so picking the same day again after a
        // failed request does not resend it.
        SetUserBirthday(birthday);
    }

    private void SetDatePickerErrorMsg(string msg)
    {
        try
        {
            // Looked up again here because this can run before Loaded has cached the parts.
            if (datePickerTextBox == null)
            {
                datePickerTextBox = (System.Windows.Controls.Primitives.DatePickerTextBox)this.SetDatePicker.Template.FindName("PART_TextBox", this.SetDatePicker);
            }
            if (datePickerTextBoxTemplate is null)
            {
                this.datePickerTextBoxTemplate = (TextBox)this.datePickerTextBox.Template.FindName("PART_TemplateTextBox", this.datePickerTextBox);
            }

            if (datePickerTextBoxTemplate is not null && datePickerTextBox is not null)
            {
                //报错信息文本
                ValidationError validationError = new ValidationError(new ExceptionValidationRule(), datePickerTextBoxTemplate)
                {
                    ErrorContent = msg
                };
                // Clearing before marking keeps a single error on the binding.
                // ExceptionValidationRule fills the rule object that ValidationError requires.
                Validation.ClearInvalid(datePickerTextBoxTemplate.GetBindingExpression(TextBox.TextProperty));
                Validation.MarkInvalid(datePickerTextBoxTemplate.GetBindingExpression(TextBox.TextProperty), validationError);
            }
            else
            {
                // Caught just below, so a missing part is logged and posted as a SetDateError
                // event rather than thrown to the caller.
                throw new Exception("datePickerTextBox or datePickerTextBoxTemplate is null");
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError("SetDatePickerErrormsg Error:" + ex.ToString());

            VolcDataRequestManager.Instance.Post(VolcEvents.SetDateError, new JObject
            {
                {"error_msg",ex.ToString() }
            });
        }
    }

    /// <summary>
    /// Declared async void, so callers do not wait for it, and its outcome shows only through the
    /// date error mark.
    /// </summary>
    private async void SetUserBirthday(DateTime data)
    {
        if (this.IsBirRequest)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SetDatePickerErrorMsg(Assets.LanguageSourse.Language.TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou);
            });
        }

        this.IsBirRequest = true;
        var res = await UpdateAccountRequest.UpdateUserBirDateInterface(data.ToString("yyyy-MM-dd"));
        this.IsBirRequest = false;

        // On success nothing is cleared, so a wait message set by an overlapping call stays
        // visible.
        if (res != null && res.ErrorCode == 0)
        {
            return;
        }

        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // A null response also ends here; res?.ErrorMessage is then null, so the message ends
            // at the colon.
            SetDatePickerErrorMsg(Assets.LanguageSourse.Language.FailedToSetDateOfBirth + ":" + res?.ErrorMessage);
        });
    }
    #endregion

    #region 设置性别
    private int UserSelectSex = -1;
    /// <summary>
    /// Last birthday sent, in yyyy-MM-dd form. It starts empty, so the first pick always passes the
    /// repeat check.
    /// </summary>
    private string SelectedDate = string.Empty;

    private async void SetUserSex(int SexId)
    {
        if (this.IsSexRequest)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                this.SetSexError.Text = Assets.LanguageSourse.Language.TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou;
            });
        }

        this.IsSexRequest = true;
        var usersexres = await UpdateAccountRequest.UpdateUserSexInterface(SexId);
        this.IsSexRequest = false;

        // Unlike the birthday path, success here clears the gender error text.
        if (usersexres != null && usersexres.ErrorCode == 0)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                this.SetSexError.Text = string.Empty;
            });
            return;
        }

        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            this.SetSexError.Text = Assets.LanguageSourse.Language.FailedToSetUserGender + ":" + usersexres?.ErrorMessage;
        });
    }
    #endregion

    #region 设置用户名
    private void SureBtn_Click(object sender, RoutedEventArgs e)
    {
        // The validator checks the raw text box string.
        ValidationResult validationResult = this.validator.Validate(this.UserNameTextBox.Text);
        if (!validationResult.IsValid)
        {
            foreach (var error in validationResult.Errors)
            {
                // Each call clears the previous mark, so when there are several errors only the
                // last message is shown.
                SetUserNameErrorMsg(error.ErrorMessage);
            }
            return;
        }

        SetUserName();
    }

    private void SetUserNameErrorMsg(string msg)
    {
        try
        {
            //报错信息文本
            ValidationError validationError = new ValidationError(new ExceptionValidationRule(), this.UserNameTextBox)
            {
                ErrorContent = msg
            };
            Validation.ClearInvalid(this.UserNameTextBox.GetBindingExpression(TextBox.TextProperty));
            Validation.MarkInvalid(this.UserNameTextBox.GetBindingExpression(TextBox.TextProperty), validationError);
        }
        catch (Exception ex)
        {
            LogUtil.LogError("SetUserNameErrorMsg Error:" + ex.ToString());

            VolcDataRequestManager.Instance.Post(VolcEvents.SetUserNameError, new JObject
            {
                {"error_msg",ex.ToString() }
            });
        }
    }

    private async void SetUserName()
    {
        // Drops the earlier name error before sending.
        Validation.ClearInvalid(this.UserNameTextBox.GetBindingExpression(TextBox.TextProperty));

        if (this.IsUseNameRequest)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SetUserNameErrorMsg(Assets.LanguageSourse.Language.TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou);
            });
        }

        this.IsUseNameRequest = true;
        var usernameres = await UpdateAccountRequest.UpdateUsernameInterface(this.UserNameTextBox.Text);
        this.IsUseNameRequest = false;

        if (usernameres != null && usernameres.ErrorCode == 0)
        {
            // Closing raises Closed, which re-enables the settings page.
            this.Close();
        }
        else
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SetUserNameErrorMsg(Assets.LanguageSourse.Language.FailedToSetUsername + ":" + usernameres?.ErrorMessage);
            });
        }
    }
    #endregion
}
