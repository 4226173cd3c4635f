/*
 * Drives the first-login screen: the user may fetch an invitation code from the server, then
 * submits it with a verification code and either a phone number or an email, depending on the
 * configured area. FirstLoginCommand validates the invite code with FirstLoginValidator and shows
 * any rule or server error against the bound properties. On success it stores the returned tokens
 * and user id in ErrorCodeInfoProperty, then closes the window passed to the constructor. Both
 * commands post analytics events through VolcDataRequestManager when they start and on each
 * outcome.
 */
using FluentValidation;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using PetService.Http.Login;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using static PetDesktopApp.Helper.Config;

namespace PetDesktopApp.ViewModels.Login
{
    /// <summary>
    /// The only rule: the invite code must be non-empty and exactly six characters long; Length(6)
    /// fixes both the minimum and the maximum, so "12345" and "1234567" both fail.
    /// </summary>
    public class FirstLoginValidator : AbstractValidator<FirstLogin>
    {
        public FirstLoginValidator()
        {
            RuleFor(data => data.InviteCodeFirstLogin)
                .NotEmpty().WithMessage(Language.Enter_a_Valid_Invitation_Code)
                .Length(6).WithMessage(Language.the_invitation_code_must_be_6_digits);
        }
    }
    public class FirstLogin : ValidatableBindableBase
    {
        public const string SelectedLanguageKey = "SelectedLanguage";
        /// <summary>
        /// Becomes true after a successful invitation fetch; GetInvitationCode then returns early,
        /// so a second request cannot replace the code shown to the user.
        /// </summary>
        public bool HavedInvitation;
        private FirstLoginValidator validator;
        private readonly Window firstWnd;

        /// <summary>
        /// Holds the access token, refresh token, user id and error code copied from a successful
        /// login response, so the owner of this view model can read them after the window closes.
        /// </summary>
        public class ErrorCodeInfo
        {
            /// <summary>
            /// TOKEN
            /// </summary>
            public string ErrorCodeAccessToken { get; set; }
            /// <summary>
            /// TOKEN
            /// </summary>
            public string ErrorCodeRefreshToken { get; set; }
            public long ErrorUserId { get; set; }
            public int ErrorCode { get; set; }
        }
        #region 赋值
        private string _inviteCodefirstlogin;
        public string InviteCodeFirstLogin
        {
            get { return _inviteCodefirstlogin; }
            set
            {
                SetProperty(ref _inviteCodefirstlogin, value);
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
        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set
            {
                SetProperty(ref _phone, value);
            }
        }
        private string _verificationCode;
        public string VerificationCode
        {
            get { return _verificationCode; }
            set
            {
                SetProperty(ref _verificationCode, value);
            }
        }
        private ErrorCodeInfo _errorCode;
        /// <summary>
        /// 基本信息
        /// </summary>
        public ErrorCodeInfo ErrorCodeInfoProperty
        {
            get { return _errorCode; }
            set
            {
                SetProperty(ref _errorCode, value);
            }
        }
        #endregion

        #region 命令
        public ICommand FirstLoginCmd { get; private set; }
        public ICommand GetInvitationCodeCmd { get; private set; }
        #endregion
        /// <summary>
        /// wnd is the window that FirstLoginCommand closes once login succeeds. Login runs through
        /// an AsyncDelegateCommand so it can be awaited, while the invitation fetch is a plain
        /// DelegateCommand over an async void method.
        /// </summary>
        public FirstLogin(IRegionManager regionManager, Window wnd)
        {
            this.HavedInvitation = false;
            this.validator = new FirstLoginValidator();
            FirstLoginCmd = new AsyncDelegateCommand(FirstLoginCommand);
            GetInvitationCodeCmd = new DelegateCommand(GetInvitationCode);
            firstWnd = wnd;
        }

        /// <summary>
        /// Each call posts the create-invitation event, even when a code is already held. Otherwise
        /// it asks the server: a non-zero ErrorCode is reported with the current Phone and the
        /// server's code and message, and a zero one writes the code into InviteCodeFirstLogin,
        /// which raises change notification for the bound field.
        /// </summary>
        private async void GetInvitationCode()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_CREATE_INVITATION);
            if (this.HavedInvitation)
            {
                return;
            }
            var res = await LoginRequest.GetInvitation();
            if (res.ErrorCode != 0)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_CREATE_INVITATION_FAILURE, new JObject { { "create_user", Phone }, { "error_msg", $"ErrorCode:{res.ErrorCode},ErrorMsg:{res.ErrorMessage}" } });
                return;
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_CREATE_INVITATION_SUCCEED, new JObject { { "create_user", Phone } });
                InviteCodeFirstLogin = res.Data.InvitationCode;
                this.HavedInvitation = true;
            }

        }

        private async Task FirstLoginCommand()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER);
            HttpBaseResponse<Response> response = null;

            // Errors from a previous attempt are cleared first; then every validation failure is
            // attached to its property name so the view can show it, and nothing is sent while any
            // rule fails.
            ClearAllErrors();
            var result = validator.Validate(this);
            foreach (var error in result.Errors)
                SetError(error.PropertyName, error.ErrorMessage);
            if (!result.IsValid)
                return;
            // The distribution source from the app configuration goes to the server as the from
            // argument in both branches.
            string from = Global.Container.Resolve<IConfigReaderProvider>()
                .GetConfig().DistributionSource;
            // Area "cn" logs in with phone and verification code; any other area uses the email
            // instead.
            if (Config.AREA == "cn")
            {
                response = await LoginRequest.LoginByPhoneCode(InviteCodeFirstLogin, Phone, VerificationCode, from);
                if (response != null && response.ErrorCode != 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_FAILURE, new JObject { { "phone", Phone }, { "invite_code", InviteCodeFirstLogin }, { "error_msg", response.ErrorMessage } });
                    // A server rejection is shown on the invite code field, whatever the message
                    // is about, and the window stays open for another try.
                    this.SetError(nameof(InviteCodeFirstLogin), response.ErrorMessage);
                    return;
                }
                // The tokens, user id and the zero ErrorCode are kept before the window closes.
                ErrorCodeInfoProperty = new ErrorCodeInfo() { ErrorCodeAccessToken = response.Data.AccessToken, ErrorCodeRefreshToken = response.Data.RefreshToken, ErrorUserId = response.Data.UserId, ErrorCode = response.ErrorCode };

            }
            else
            {
                response = await LoginRequest.LoginByEmailCode(InviteCodeFirstLogin, Email, VerificationCode, from);
                if (response != null && response.ErrorCode != 0)
                {
                    this.SetError(nameof(InviteCodeFirstLogin), response.ErrorMessage);
                    VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_FAILURE, new JObject { { "phone", Email }, { "invite_code", InviteCodeFirstLogin }, { "error_msg", response.ErrorMessage } });
                    return;
                }
                ErrorCodeInfoProperty = new ErrorCodeInfo() { ErrorCodeAccessToken = response.Data.AccessToken, ErrorCodeRefreshToken = response.Data.RefreshToken, ErrorUserId = response.Data.UserId, ErrorCode = response.ErrorCode };

            }
            VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_SUCCESS, new JObject { { "phone", Phone } });
            firstWnd.Close();
        }
    }
    /// <summary>
    /// Groups a window, a third-party login type and an IsSet flag.
    /// </summary>
    public class TripartitleLogininfo
    {
        public Window wnd { get; set; }
        public TripartitleLoginType type { get; set; }
        public bool IsSet { get; set; }
    }
}
