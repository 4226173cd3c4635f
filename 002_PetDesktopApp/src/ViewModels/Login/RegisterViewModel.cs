/*
 * Holds the registration form's view model together with the FluentValidation rules it checks
 * itself against. Each property setter validates only its own field through ValidateProperty.
 * Username and Phone also ask the server whether the value is taken, but only once the local rules
 * pass. The two password values are read straight from PasswordBox controls that the view hands
 * over through loaded commands, so they are null until those controls load. DoRegist re-runs every
 * rule, builds a request for the current area, maps server error codes back onto fields, then
 * stores the session in Global and closes the window captured by OnWindowLoadedCmd.
 */
using FluentValidation;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Common;
using PetService;
using PetService.Http;
using PetService.Http.Login;
using Prism.Commands;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using static PetService.Http.Login.Register;
using static PetDesktopApp.Assets.LanguageSourse.Language;
using System.Windows.Input;
using static PetDesktopApp.Control.ValidatableBindableBase;

namespace PetDesktopApp.ViewModels.Login
{
    /// <summary>
    /// The area check runs in the constructor, so each instance keeps the rule set chosen from
    /// Config.AREA at the moment it was built.
    /// </summary>
    public class RegisterViewModelValidator : AbstractValidator<RegisterViewModel>
    {
        public RegisterViewModelValidator()
        {
            // For the "cn" area the form also needs an invite code, a phone with an SMS code, a
            // matching confirmation, the password and the agreement; any other area only adds the
            // adult answer.
            if (Helper.Config.AREA == "cn")
            {
                // Length(6) requires exactly six characters and does not itself restrict them to
                // digits.
                this.RuleFor(data => data.InviteCode)
                  .NotEmpty()
                  .WithMessage(Enter_a_Valid_Invitation_Code)
                  .Length(6)
                  .WithMessage(the_invitation_code_must_be_6_digits);

                this.RuleFor(data => data.Password)
                 .NotEmpty()
                 .WithMessage(Please_Enter_Your_Password);

                // Fails only when a confirmation has been typed and differs from Password; an
                // empty confirmation passes this rule.
                this.RuleFor(data => data.ConfirmPassword)
                 .Must(p => false).WithMessage(Please_Confirm_Your_Password) // 待所有验证错误了，再做验证，让原本红边框错误显示调整到确认密码
                 .When(data => !string.IsNullOrEmpty(data.ConfirmPassword) && data.Password != data.ConfirmPassword)
                 .WithMessage(the_confirmation_password_does_not_match_the_password);

                // The pattern accepts exactly eleven digits starting with 1: "12345678901" passes,
                // while "1234567890" (ten digits) and "22345678901" fail.
                this.RuleFor(data => data.Phone).NotEmpty().WithMessage(Please_Enter_Your_Phone_Number)
               .Matches("^1[0-9]{10}$").WithMessage(Enter_a_Valid_Phone_Number);

                this.RuleFor(data => data.VerificationCode).NotEmpty().WithMessage(Please_Enter_Your_Varification_Code);

                // Must(b => b) fails while the agreement box is unchecked; the setter does not
                // validate, so this only shows up in DoRegist.
                this.RuleFor(data => data.IsCheckAgreement).Must((b) => b).WithMessage(Please_Read_Our_Terms);
            }
            else
            {
                // Outside "cn", registration is refused unless IsAdult is YesNoType.Yes.
                this.RuleFor(data => data.IsAdult).Must(b => b == YesNoType.Yes).WithMessage(Must_Be_Adult);
            }

            // The IsNullOrWhiteSpace guards leave blank input to NotEmpty alone, because ^[0-9]*$
            // also matches an empty string and would add a second message. "123456" fails as pure
            // digits, "abc123" passes, and "ab@cdef" fails on the '@'.
            this.RuleFor(data => data.Username)
              .NotEmpty()
              .WithMessage(Enter_a_Valid_Username)
              .Length(6, 18)
              .WithMessage(The_Length_has_to_be_between_6To18_digits)
              .Must(u => string.IsNullOrWhiteSpace(u) || !Regex.IsMatch(u, @"^[0-9]*$"))
              .WithMessage(the_user_name_cannot_be_a_pure_number)
              .Must(u => string.IsNullOrWhiteSpace(u) || !u.Contains('@'))
              .WithMessage(the_user_name_cannot_be_included_AT);

            // The pattern needs a digit plus a non-digit, or a letter plus a non-letter. For
            // example, "abcdef" and "123456" fail, while "abc123" passes.
            this.RuleFor(data => data.Password)
                .NotEmpty()
                .WithMessage(Please_Enter_Your_Password)
                .Length(6, 16)
                .WithMessage(the_password_length_must_be_between_6To16_digits)
                .Matches(@"((?=.*\d)(?=.*\D)|(?=.*[a-zA-Z])(?=.*[^a-zA-Z]))(?!^.*[\u4E00-\u9FA5].*$)")
                .WithMessage(the_password_contains_at_least_two_of_the_alphanumeric_symbols);

            this.RuleFor(data => data.Email).NotEmpty().WithMessage(Please_Enter_Your_Email_Address).EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible).
                WithMessage(the_mailbox_format_is_incorrect); //https://docs.fluentvalidation.net/en/latest/built-in-validators.html#email-validator
        }
    }

    /// <summary>
    /// Field errors live in the SetError/ClearError store of ValidatableBindableBase; the validator
    /// only returns results, and each caller copies them into that store.
    /// </summary>
    public class RegisterViewModel : ValidatableBindableBase
    {
        /// <summary>
        /// The register window captured by OnWindowLoadedCmd and closed after a successful
        /// registration; while it is null, DoRegist skips the close.
        /// </summary>
        private Window wnd;
        private RegisterViewModelValidator validator;
        /// <summary>
        /// Set by OnPasswordBoxLoadedCmd; Password reads and writes through this control, so the
        /// typed text is never copied into a view model field.
        /// </summary>
        private PasswordBox passwordBox;
        private PasswordBox confirmPasswordBox;
        private string _inviteCode;
        public string InviteCode
        {
            get { return this._inviteCode; }
            set { SetProperty(ref this._inviteCode, value); ValidateProperty(nameof(InviteCode)); }
        }

        private string _username;
        public string Username
        {
            get { return this._username; }
            set
            {
                SetProperty(ref this._username, value);

                // Validation happens inside CheckExist, which then runs the server check; the call
                // is not awaited, so the setter returns before the server replies.
                CheckExist(value, nameof(Username), UserChecker.CheckUserName);
            }
        }

        //https://stackoverflow.com/questions/1483928/how-to-data-bind-the-passwordbox-in-wpf
        // 这个控件比较特殊，它的属性不支持绑定，dp.RegisterAttached报错Password="password" not available
        public string Password
        {
            // The null-conditional lets the validator read Password before the box has loaded; the
            // setter has no such guard and needs the box to exist.
            get { return this.passwordBox?.Password; }
            set { this.passwordBox.Password = value; ValidateProperty(nameof(Password)); }
        }

        public string ConfirmPassword
        {
            get { return confirmPasswordBox?.Password; }
            set { this.confirmPasswordBox.Password = value; ValidateProperty(nameof(ConfirmPassword)); }
        }

        private string _email;
        public string Email
        {
            get { return this._email; }
            set { SetProperty(ref this._email, value); ValidateProperty(nameof(Email)); }
        }

        private string _phone;
        public string Phone
        {
            get { return this._phone; }
            set
            {
                SetProperty(ref this._phone, value);

                // Passes a fixed message, so a failed server check shows the already-registered
                // text instead of the server's own message.
                CheckExist(value, nameof(Phone), UserChecker.CheckPhone, Assets.LanguageSourse.Language.the_mobile_phone_number_is_already_registered_please_change_the_mobile_phone_number);
            }
        }

        private string _verificationCode;
        public string VerificationCode
        {
            get { return this._verificationCode; }
            set { SetProperty(ref this._verificationCode, value); ValidateProperty(nameof(VerificationCode)); }
        }
        string _sendVerificationCodeTitle = Assets.LanguageSourse.Language.Send_Verification_Code;
        public string SendVerificationCodeTitle
        {
            get => _sendVerificationCodeTitle; set => SetProperty(ref this._sendVerificationCodeTitle, value);
        }
        bool _isCheckAgreement;
        /// <summary>
        /// Not validated on change; the agreement rule only runs when DoRegist validates the whole
        /// form.
        /// </summary>
        public bool IsCheckAgreement { get => this._isCheckAgreement; set => this.SetProperty(ref this._isCheckAgreement, value); }


        private YesNoType isAdult;
        public YesNoType IsAdult
        {
            get => isAdult; set => SetProperty(ref this.isAdult, value);
        }

        public ICommand OnWindowLoadedCmd { get; set; }
        public ICommand RegistCmd { get; private set; }
        public ICommand OnCloseCmd { get; private set; }
        public ICommand OnPasswordBoxLoadedCmd { get; private set; }
        public ICommand OnConfirmPasswordBoxLoadedCmd { get; private set; }

        public ICommand SendVerificationCodeCmd { get; private set; }

        /// <summary>
        /// 注册成功的回复, 登录窗口据此走登录成功流程
        /// </summary>
        public Response Registered { get; private set; }


        public RegisterViewModel()
        {
            this.validator = new RegisterViewModelValidator();

            // AsyncDelegateCommand wraps the Task-returning handlers, while the generic
            // DelegateCommand instances receive the Window or PasswordBox passed as the command
            // parameter.
            RegistCmd = new AsyncDelegateCommand(DoRegist);

            OnCloseCmd = new DelegateCommand(OnClose);

            OnWindowLoadedCmd = new DelegateCommand<Window>(OnWindowLoaded);

            SendVerificationCodeCmd = new AsyncDelegateCommand(SendVerificationCode);

            OnPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>(psb =>
            {
                this.passwordBox = psb;
                // The view model is not told about typing in a PasswordBox, so both boxes are
                // validated when they lose focus rather than on each keystroke.
                this.passwordBox.LostFocus += (s,e)=>
                {
                    ValidateProperty(nameof(Password));
                };
            });
            OnConfirmPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>(psb =>
            {
                this.confirmPasswordBox = psb;
                this.confirmPasswordBox.LostFocus += (s, e) =>
                {
                    ValidateProperty(nameof(ConfirmPassword));
                };
            });
        }
        private async Task SendVerificationCode()
        {
            // Validates only Phone, so an unfinished rest of the form does not block sending the
            // code.
            FluentValidation.Results.ValidationResult validationResult = this.validator.Validate(this, options =>
            {
                options.IncludeProperties(nameof(Phone));
            });

            if (!validationResult.IsValid)
            {
                foreach (var error in validationResult.Errors)
                {
                    this.SetError(error.PropertyName,error.ErrorMessage);
                }
                return;
            }
            // Clears any Phone error left from an earlier attempt, such as one set by the
            // server-side exists check.
            this.ClearError(nameof(Phone));

            var response = await VerificationCodeRequest.SendAsync(Phone);
            if (response.ErrorCode != 0)
            {
                // A send failure is shown on the verification code field, not on Phone.
                this.SetError(nameof(VerificationCode), response.ErrorMessage);

                return;
            }
            // Counts down once per second: the title reads Resend(60S) first and Resend(1S) last,
            // then plain Resend after about sixty seconds.
            for (int i = 60; i > 0; i--)
            {
                this.SendVerificationCodeTitle = Assets.LanguageSourse.Language.Resend + $"({i}S)";
                await Task.Delay(1000);
            }
            this.SendVerificationCodeTitle = Resend;

        }
        public async Task DoRegist()
        {
            // Clears every error first, including ones set by CheckExist's server checks, so only
            // this run's rule results and the server reply remain.
            this.ClearAllErrors();
            var validationResult = this.validator.Validate(this);
            foreach (var error in validationResult.Errors)
            {
                this.SetError(error.PropertyName, error.ErrorMessage);
            }
            if (!validationResult.IsValid) return;

            // Resolved from the container on each registration and sent in both request shapes.
            var distributionSource = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().DistributionSource;
            Request req = new Request
            {
                Email = Email,
                UserName = Username,
                Password = MD5Helper.CalculateStringMd5(Password),
                DistributionSource = distributionSource
            };

            // In "cn" the request is rebuilt whole rather than amended, adding the invite code,
            // phone, SMS code and country code 86, with IsAudit always true.
            if (Helper.Config.AREA == "cn")
            {
                req = new Request
                {
                    IsAudit = true,
                    InvitationCode = InviteCode,
                    Email = Email,
                    UserName = Username,
                    CountryCode = "86",
                    Password = MD5Helper.CalculateStringMd5(Password),
                    Phone = Phone,
                    PhoneVerifyCode = VerificationCode,
                    DistributionSource = distributionSource
                };
            }
            else
            {
                // Elsewhere IsAudit follows the adult answer, which the validator has already
                // required to be Yes.
                req.IsAudit = this.IsAdult == YesNoType.Yes;
            }
            var response = await RequestAsync(req);
            if (response.ErrorCode != 0)
            {
                // Known codes are routed to the field they are shown on, with 41201 and 43001 both
                // landing on Username. Any other code goes to VerificationCode in "cn" and to
                // Email elsewhere, a field validated in that area.
                switch (response.ErrorCode)
                {
                    case 41205:
                        this.SetError(nameof(InviteCode), response.ErrorMessage);
                        break;
                    case 41103:
                        this.SetError(nameof(VerificationCode), response.ErrorMessage);
                        break;
                    case 41201:
                        this.SetError(nameof(Username), response.ErrorMessage);
                        break;
                    case 41203:
                        this.SetError(nameof(Email), response.ErrorMessage);
                        break;
                    case 41202:
                        this.SetError(nameof(Phone), response.ErrorMessage);
                        break;
                    case 43001:
                        this.SetError(nameof(Username), response.ErrorMessage);
                        break;
                    default:
                        this.SetError(Config.AREA == "cn" ? nameof(VerificationCode) : nameof(Email), response.ErrorMessage);
                        break;
                }

                return;
            }
            // Token and UserId are stored before User.GetInfo is awaited. UserId is then replaced
            // with the Id from the user info when that call succeeds.
            Global.Token = response.Data.AccessToken;
            Global.UserId = response.Data.UserId;

            var userInfoResp = await User.GetInfo();
            // A null or failed user-info reply is only logged; registration still counts as done
            // and the window still closes.
            if (userInfoResp != null && userInfoResp.ErrorCode == 0)
            {
                Global.IsSuperuser = userInfoResp.Data.IsSuperuser;
                Global.Language = userInfoResp.Data.CharacterLanguage;
                Global.CurrentCharaterId = userInfoResp.Data.CharacterBeingUsed;
                Global.CurrentFigureId = userInfoResp.Data.FigureBeingId;
                Global.CurrentFigureName = userInfoResp.Data.FigureName;
                Global.UserId = userInfoResp.Data.Id;
            }
            else
            {
                var msg = $"获取用户信息失败:{userInfoResp?.ErrorCode},{userInfoResp?.ErrorMessage}";
                LogUtil.LogError(new Exception(msg), msg);
            }
            // Set before the close, so the reply is already available by the time the close is
            // observed.
            Registered = response.Data;
            // 退出窗口
            wnd?.Close();
        }

        /// <summary>
        /// 校验：http check失败时候，对应的字段会出现红色校验框
        /// </summary>
        /// <param name="propertyVal"></param>
        /// <param name="propertyName"></param>
        /// <param name="httpCheck"></param>
        /// <param name="tipErrorMessage"></param>
        private async void CheckExist(string propertyVal,
            string propertyName,
            Func<string, Task<HttpBaseResponse<UserChecker.Response>>> httpCheck, string? tipErrorMessage = null)
        {
            // 先进行本地属性校验，校验通过再http check
            var localValidateResult = ValidateProperty(propertyName);
            // Skips the server call when a local rule fails, so a malformed value is never passed
            // to httpCheck.
            if (!localValidateResult) return;

            var response = await httpCheck(propertyVal); // 不放在任务线程的原因是，“注册”点击时候，这个地方跑http还没返回结果，但是用户已经能点击注册，注册会跑提交注册的http
            if (response.ErrorCode != 0)
            {
                // tipErrorMessage, when given, replaces the server's message; otherwise the
                // server's ErrorMessage is shown.
                SetError(propertyName, string.IsNullOrEmpty(tipErrorMessage) ? response.ErrorMessage : tipErrorMessage);
                return;
            }
            // A successful reply clears only this property's error.
            ClearError(propertyName);
        }

        private void OnClose()
        {
            // An empty Global.Token means no registration finished, so closing reopens the login
            // dialog with automatic login turned off. After a success the token is set and nothing
            // is shown.
            if (string.IsNullOrEmpty(Global.Token))
            {
                LoginParameter parameter = new LoginParameter() { DisableAutoLogin = true, };
                ModalDialogManager.ShowDialog(DialogType.Login, parameter);
            }
        }

        private bool ValidateProperty(string propertyName)
        {
            // Clears first, so a property that now passes loses its old message. Returned errors
            // are stored under error.PropertyName as reported by the validator.
            this.ClearError(propertyName);

            FluentValidation.Results.ValidationResult validationResult = this.validator.Validate(this, options =>
            {
                options.IncludeProperties(propertyName);
            });
            if (!validationResult.IsValid)
            {
                foreach (var error in validationResult.Errors)
                {
                    this.SetError(error.PropertyName, error.ErrorMessage);
                }
                return false;
            }
            // True means the property broke no rule, which CheckExist uses to decide whether to
            // call the server.
            return true;
        }

        private void OnWindowLoaded(Window wnd)
        {
            // Keeps the window so DoRegist can close it after a successful registration.
            this.wnd = wnd;
        }

    }



}
