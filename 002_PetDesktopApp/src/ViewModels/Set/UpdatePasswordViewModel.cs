/*
 * A WPF dialog view model collects a new password twice and submits it for one of three flows:
 * setting or changing the login password, resetting a forgotten password, or setting a privacy
 * password. The constructor reads the verify type and token from the VerifyPageInfo, picks the
 * titles and layout, and wires the commands. The two password boxes are captured only when their
 * Loaded commands fire, so Password and ConfirmPassword read the live controls. Submit validates,
 * reports each failure as an analytics event, hashes the password with MD5, calls the request for
 * the flow, and then either shows the server error or closes the window.
 */
using System;
using FluentValidation;
using Sentry;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using System.Windows;
using Config = PetDesktopApp.Domain.Model.Config;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper.EventBus;
using PetService.Http;
using Prism.Commands;
using Prism.Ioc;
using Prism.Events;
using PetService.Http.Setting;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Assets.LanguageSourse;
using System.Windows.Input;
using System.Windows.Controls;

namespace PetDesktopApp.ViewModels.Set
{
    public class UpdatePasswordViewModel : ValidatableBindableBase
    {
        /// <summary>
        /// The dialog itself, closed by cancel, by the CloseUpdateOrVerifyAccountWindow event and
        /// by each successful submit.
        /// </summary>
        readonly Window updatepasswordWnd;
        private UpdatePasswordViewModelValidator validator;
        private PasswordBox passwordBox;
        private PasswordBox confirmPasswordBox;
        private string _phone;
        /// <summary>
        /// Plain field with no change notification; it starts false and becomes true only after a
        /// successful privacy-password submit.
        /// </summary>
        public bool UpdatePrivacySwitch = false;
        public string Phone
        {
            get { return _phone; }
            set
            {
                SetProperty(ref _phone, value);
            }
        }

        private string _CountryCode;

        public string CountryCode
        {
            get { return _CountryCode; }
            set
            {
                SetProperty(ref _CountryCode, value);
            }
        }

        private string _email;

        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public Config SysConfig { get; set; }

        public IConfigReader GetConfig()
        {
            return SysConfig;
        }

        private string _VerifyToken;

        public string VerifyToken
        {
            get { return _VerifyToken; }
            set
            {
                SetProperty(ref _VerifyToken, value);
            }
        }


        /// <summary>
        /// Drives both the title set chosen in the constructor and which request
        /// UpdatePasswordSubmit sends.
        /// </summary>
        private SetViewModel.VerifyTypeNum _verifytype;

        public SetViewModel.VerifyTypeNum VerifyType
        {
            get { return _verifytype; }
            set
            {
                SetProperty(ref _verifytype, value);
            }
        }

        /// <summary>
        /// Used as the owner window of the success dialog; the constructor does not set it.
        /// </summary>
        private Window _setwindowwnd;

        public Window SetWindowwnd
        {
            get { return _setwindowwnd; }
            set
            {
                SetProperty(ref _setwindowwnd, value);
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property, so the value is read from the stored
        /// control; it is null until OnPasswordBoxLoadedCmd has run, and the setter validates right
        /// after writing.
        /// </summary>
        public string Password
        {
            get => passwordBox?.Password;
            set
            {
                passwordBox.Password = value;
                ValidateProperty(nameof(Password));
            }
        }

        public string ConfirmPassword
        {
            get => confirmPasswordBox?.Password;
            set
            {
                confirmPasswordBox.Password = value;
                ValidateProperty(nameof(ConfirmPassword));
            }
        }

        private string _secondtitle;

        public string SecondTitle
        {
            get { return _secondtitle; }
            set
            {
                SetProperty(ref _secondtitle, value);
            }
        }

        private string _updatepasswordnewpasswordtitle;

        public string UpdatePasswordNewPasswordTitle
        {
            get { return _updatepasswordnewpasswordtitle; }
            set
            {
                SetProperty(ref _updatepasswordnewpasswordtitle, value);
            }
        }

        private string _updatepasswordverifypasswordtitle;

        public string UpdatePasswordVerifyPasswordTitle
        {
            get { return _updatepasswordverifypasswordtitle; }
            set
            {
                SetProperty(ref _updatepasswordverifypasswordtitle, value);
            }
        }
        private string _passwordwatermark;

        public string PasswordWatermark
        {
            get { return _passwordwatermark; }
            set
            {
                SetProperty(ref _passwordwatermark, value);
            }
        }

        /// <summary>
        /// Works with SecondTitleColumn and SecondTitleColumnSpan: when this title is collapsed,
        /// the second title moves to column 0 and spans 2 columns to fill the freed space.
        /// </summary>
        private Visibility _safeverifytitlevis;

        public Visibility SafeVerifyTitleVis
        {
            get { return _safeverifytitlevis; }
            set
            {
                SetProperty(ref _safeverifytitlevis, value);
            }
        }

        private int _secondtitlecolumn;

        public int SecondTitleColumn
        {
            get { return _secondtitlecolumn; }
            set
            {
                SetProperty(ref _secondtitlecolumn, value);
            }
        }

        private int _secondtitlecolumnspan;

        public int SecondTitleColumnSpan
        {
            get { return _secondtitlecolumnspan; }
            set
            {
                SetProperty(ref _secondtitlecolumnspan, value);
            }
        }

        public ICommand OnPasswordBoxLoadedCmd { get; private set; }
        public ICommand OnConfirmPasswordBoxLoadedCmd { get; private set; }
        public ICommand CancleCmd { get; private set; }
        public ICommand UpdatePasswordSubmitCmd { get; private set; }
        public ICommand UpdatePasswordOnCloseCmd { get; private set; }


        public UpdatePasswordViewModel(SetViewModel.VerifyPageInfo info, Window wnd)
        {
            VerifyType = info.VerifyTypeInfo;
            VerifyToken = info.VerifyToken;
            Phone = info.PhoneInfo;
            Email = info.EmailInfo;
            updatepasswordWnd = wnd;
            // && binds tighter than ||, so this reads (PasswordType with a token) or
            // ForgetPassword; ForgetPassword takes this branch even with an empty token.
            if (VerifyType == SetViewModel.VerifyTypeNum.PasswordType && !String.IsNullOrEmpty(VerifyToken) || VerifyType == SetViewModel.VerifyTypeNum.ForgetPassword)
            {
                SafeVerifyTitleVis = Visibility.Visible;
                SecondTitleColumn = 1;
                SecondTitleColumnSpan = 1;
                SecondTitle = Language.ChangeYourPassword;
                UpdatePasswordNewPasswordTitle = Language.PleaseEnterANewPassword;
                UpdatePasswordVerifyPasswordTitle = Language.PleaseConfirmTheNewPasswordAgain;
                PasswordWatermark = Language.Length_6_18_Digit_LettersOrNumbersOrSymbols_need_two;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PasswordType && String.IsNullOrEmpty(VerifyToken))
            {
                SafeVerifyTitleVis = Visibility.Collapsed;
                SecondTitleColumn = 0;
                SecondTitleColumnSpan = 2;
                SecondTitle = Language.SetAPassword;
                UpdatePasswordNewPasswordTitle = Language.Please_Enter_Password;
                UpdatePasswordVerifyPasswordTitle = Language.PleaseConfirmYourPasswordAgain;
                PasswordWatermark = Language.Length_6_18_Digit_LettersOrNumbersOrSymbols_need_two;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PrivacyPasswordType)
            {
                SafeVerifyTitleVis = Visibility.Visible;
                SecondTitleColumn = 1;
                SecondTitleColumnSpan = 1;
                SecondTitle = Language.PrivacyModeTitle;
                UpdatePasswordNewPasswordTitle = Language.PleaseEnterYourPrivacyPassword;
                UpdatePasswordVerifyPasswordTitle = Language.PleaseConfirmYourPrivacyPasswordAgain;
                PasswordWatermark = Language.Input4_6DigitsPureNumber;
            }
            // Must exist before any command can fire, since ValidateProperty and the submit both
            // use it.
            validator = new UpdatePasswordViewModelValidator();
            // The view passes its PasswordBox through this command; validation of each box then
            // runs on LostFocus, not on every keystroke.
            OnPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>(psb =>
            {
                passwordBox = psb;
                passwordBox.LostFocus += (s, e) =>
                {
                    ValidateProperty(nameof(Password));
                };
            });
            OnConfirmPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>(psb =>
            {
                confirmPasswordBox = psb;
                confirmPasswordBox.LostFocus += (s, e) => ValidateProperty(nameof(ConfirmPassword));
            });
            CancleCmd = new DelegateCommand(Canclecmd);
            UpdatePasswordSubmitCmd = new DelegateCommand(UpdatePasswordSubmit);
            UpdatePasswordOnCloseCmd = new DelegateCommand(UpdatePasswordOnClose);
            // Lets other code close this dialog; UIThread delivery keeps Window.Close on the
            // dispatcher thread.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(
                 Canclecmd, ThreadOption.UIThread);
            LogUtil.LogInfo("update page begin:" + VerifyType.ToString(), true);
        }

        private void UpdatePasswordOnClose()
        {
            LogUtil.LogInfo("update page cancel:" + VerifyType.ToString(), true);
            // Removes the handler so a later publish of the event no longer reaches this instance.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(Canclecmd);
        }

        /// <summary>
        /// Clears the old errors of one property, runs the validator restricted to that property,
        /// and stores each failure under the property name the failure reports. Returns true only
        /// when no failure remains.
        /// </summary>
        private bool ValidateProperty(string propertyName)
        {
            ClearError(propertyName);
            var result = validator.Validate(this, options => options.IncludeProperties(propertyName));
            if (!result.IsValid)
            {
                foreach (var failure in result.Errors)
                {
                    SetError(failure.PropertyName, failure.ErrorMessage);
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// async void command handler: validation errors stop it before any request, and a failed
        /// request shows its message on the Password field.
        /// </summary>
        private async void UpdatePasswordSubmit()
        {
            LogUtil.LogInfo("update page update, update_type:" + VerifyType.ToString(), true);
            // Clears every error first so messages from an earlier attempt, including a server
            // error, do not linger.
            ClearAllErrors();
            var validationResult = validator.Validate(this);
            // Each failing rule is posted as its own UPDATE_PAGE event with state "update error"
            // before being shown.
            foreach (var error in validationResult.Errors)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject()
                {
                    {"state", "update error" },
                    {"update_type",VerifyType.ToString() },
                    {"update_error",error.ErrorMessage }
                });
                SetError(error.PropertyName, error.ErrorMessage);
            }

            // Any failing rule stops here, before CountryCode is touched or a request is sent.
            if (!validationResult.IsValid) return;
            HttpBaseResponse<PasswordResponse> response = null;
            // Phone wins over email: with both set, the fixed code "86" is sent; with only an
            // email, the country code is cleared to null. Other verify types leave CountryCode as
            // it was.
            if (VerifyType == SetViewModel.VerifyTypeNum.ForgetPassword && !String.IsNullOrEmpty(Phone))
            {
                CountryCode = "86";
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.ForgetPassword && !String.IsNullOrEmpty(Email))
            {
                CountryCode = null;
            }
            if (VerifyType == SetViewModel.VerifyTypeNum.ForgetPassword)
            {
                // Each of the three calls sends the MD5 hash of the entered password together with
                // VerifyToken.
                response = await UpdatePasswordRequest.ForgetPasswordInterface(MD5Helper.CalculateStringMd5(Password), VerifyToken, CountryCode, Phone, Email);
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PasswordType)
            {
                response = await UpdatePasswordRequest.UpdatePasswordInterface(MD5Helper.CalculateStringMd5(Password), VerifyToken);
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PrivacyPasswordType)
            {
                response = await UpdatePasswordRequest.UpdatePrivacyPasswordInterface(MD5Helper.CalculateStringMd5(Password), VerifyToken);
            }
            // The success text depends only on the token: an empty token reads as first-time
            // setup, any token as a modification, so a forgotten-password reset with a token
            // reports a modification.
            string textinfo = string.Empty;
            if (string.IsNullOrEmpty(VerifyToken))
            {
                textinfo = Language.TheSetupWasSuccessful;
            }
            else
            {
                textinfo = Language.TheModificationWasSuccessful;
            }
            // response stays null when VerifyType matched none of the three requests; that case
            // also lands here, and the null-conditional reads post empty code and message and set
            // a null error text.
            if (response == null || response.ErrorCode != 0)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject()
                {
                    {"state", "update failure" },
                    {"update_type",VerifyType.ToString() },
                    {"update_error_info",$"error_code:{response?.ErrorCode},error_msg:{response?.ErrorMessage}" }
                });
                SetError(nameof(Password), response?.ErrorMessage);
            }
            else if (response != null && response.ErrorCode == 0 && VerifyType != SetViewModel.VerifyTypeNum.PrivacyPasswordType && VerifyType != SetViewModel.VerifyTypeNum.ForgetPassword)
            {
                LogUtil.LogInfo("update page succeed:" + VerifyType.ToString(), true);
                updatepasswordWnd.Close();
                ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow() { window = SetWindowwnd, stringInfo = textinfo });
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateUserInfo>().Publish();
            }
            else if (response != null && response.ErrorCode == 0 && VerifyType != SetViewModel.VerifyTypeNum.PrivacyPasswordType && VerifyType == SetViewModel.VerifyTypeNum.ForgetPassword)
            {
                LogUtil.LogInfo("update page succeed:" + VerifyType.ToString(), true);
                updatepasswordWnd.Close();
                ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow() { window = SetWindowwnd, stringInfo = textinfo });
                
            }
            else if (response != null && response.ErrorCode == 0 && VerifyType == SetViewModel.VerifyTypeNum.PrivacyPasswordType)
            {
                LogUtil.LogInfo("update page succeed:" + VerifyType.ToString(), true);
                updatepasswordWnd.Close();
                UpdatePrivacySwitch = true;
            }
        }

        /// <summary>
        /// Shared by the cancel button and the CloseUpdateOrVerifyAccountWindow subscription.
        /// </summary>
        private void Canclecmd()
        {
            updatepasswordWnd.Close();
            LogUtil.LogInfo("update page cancel:" + VerifyType.ToString(), true);
        }
    }
}
