/*
 * Defines the FluentValidation rules for the login form, plus small classes that carry values
 * through the login flow. The validator picks its rule set once, in its constructor, from
 * Config.AREA. In the "cn" area it checks phone and code or username and password, depending on
 * LoginType. In any other area it checks the email address and the email code. Both sets require
 * the agreement flag, while the other classes only hold entered values and the related Window.
 */
using FluentValidation;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Helper;
using System.Windows;

namespace PetDesktopApp.ViewModels.Login {
    public class LoginViewModelValidator: AbstractValidator<LoginViewModel> {

        /// <summary>
        /// Rules are chosen when the validator is built, so changing Config.AREA later does not
        /// affect an existing instance.
        /// </summary>
        public LoginViewModelValidator() {
            if(Config.AREA == "cn") {
                // FluentValidation's default cascade keeps running later checks after a failure,
                // so one bad number can yield several messages. For example, "12345678901" matches
                // the 11-digit pattern but fails the prefix list, because 12 is not listed.
                RuleFor(data => data.Phone).NotEmpty().When(d => d.LoginType == LoginType.ByPhone).WithMessage(Language.Please_Enter_Your_Phone_Number)
                .Matches("^1[0-9]{10}$").When(d => d.LoginType == LoginType.ByPhone).WithMessage(Language.Enter_a_Valid_Phone_Number)
                .Matches("^(13[0-9]|14[01456879]|15[0-35-9]|16[2567]|17[0-8]|18[0-9]|19[0-35-9])\\d{8}$").When(d => d.LoginType == LoginType.ByPhone).WithMessage(Language.InputRealPhone);
                RuleFor(data => data.UserName).NotEmpty().When(d => d.LoginType == LoginType.ByAccount).WithMessage(Language.Enter_a_Valid_Username);
                RuleFor(data => data.VerificationCode).NotEmpty().When(d => d.LoginType == LoginType.ByPhone).WithMessage(Language.Please_Enter_Your_Varification_Code);
                RuleFor(data => data.Password).NotEmpty().When(d => d.LoginType == LoginType.ByAccount).WithMessage(Language.Please_Enter_Your_Password);
            } else {
                // The email rule has no LoginType condition, so it applies to every login outside
                // "cn". A value with no dot after the @ fails the pattern.
                RuleFor(data => data.Email).NotEmpty().WithMessage(Language.Please_Enter_Your_Email_Address)
                .Matches(@"^[\w.-]+@[\w-]+(\.[\w-]+)+$").WithMessage(Language.the_mailbox_format_is_incorrect);
                RuleFor(data => data.VerificationCodeEmail).NotEmpty().When(d => d.LoginType == LoginType.ByEmail).WithMessage(Language.Please_Enter_Your_Varification_Code);
            }

            // Must(b => b) passes only when the flag is true.
            RuleFor(data => data.IsCheckAgreement).Must(b => b).WithMessage(Language.Please_Read_Our_Terms);
        }
    }
    /// <summary>
    /// 登录输入参数
    /// </summary>
    public class LoginParameter {
        public bool DisableAutoLogin {
            get;
            set;
        }

        /// <summary>
        /// 后台静默登录
        /// </summary>
        public bool SteamSilentLogin {
            get;
            set;
        }

        /// <summary>
        /// 显示提示文本
        /// </summary>
        public string TooltipMessageOnLoad {
            get;
            set;
        }

        /// <summary>
        /// 顶部弹窗
        /// </summary>
        public string GreenPopupMessageOnLoad {
            get;
            set;
        }
    }

    public class PhoneInfo {
        public string PhoneNum {
            get; set;
        }
        public string VerificationNum {
            get; set;
        }
        public Window ThisWindow {
            get; set;
        }
    }

    public class EmailInfo {
        public string EmailNum {
            get; set;
        }
        public string VerificationNum {
            get; set;
        }
        public Window ThisWindow {
            get; set;
        }
    }

    public  class GreenPopupInfo {
        public Window loginwnd {
            get; set;
        }
        public string greenpopuptext {
            get; set;
        }
    }
    
}
