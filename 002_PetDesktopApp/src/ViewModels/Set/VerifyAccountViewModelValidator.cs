/*
 * FluentValidation rules for the verify-account form, where VerifyType and SelectVerifyType decide
 * which fields are required and which format UserInfo must match.
 */
using FluentValidation;

namespace PetDesktopApp.ViewModels.Set
{
    public class VerifyAccountViewModelValidator : AbstractValidator<VerifyAccountViewModel>
    {
        public VerifyAccountViewModelValidator()
        {
            // A code is required except for the two password types; the trailing NotNull has no
            // When of its own, so it applies to every type.
            RuleFor(data => data.VerifyInfo).NotEmpty().When(data => data.VerifyType != SetViewModel.VerifyTypeNum.PasswordType && data.VerifyType != SetViewModel.VerifyTypeNum.PrivacyPasswordType).WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Varification_Code).NotNull().WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Varification_Code);
            // The old password is required only for PasswordType and PrivacyPasswordType.
            RuleFor(data => data.OldPassword).NotEmpty().When(data => data.VerifyType == SetViewModel.VerifyTypeNum.PasswordType || data.VerifyType == SetViewModel.VerifyTypeNum.PrivacyPasswordType).WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Password).NotNull().WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Password);
            RuleFor(data => data.UserInfo).NotEmpty().When(data => data.SelectVerifyType == "email").WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Email_Address).NotNull().When(data => data.SelectVerifyType == "email").WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Email_Address).Matches(@"^[\w.-]+@[\w-]+(\.[\w-]+)+$").When(data => data.SelectVerifyType == "email").WithMessage(Assets.LanguageSourse.Language.the_mailbox_format_is_incorrect);
            // Phone input must be exactly 11 digits, starting with one of the listed 3-digit
            // prefixes.
            RuleFor(data => data.UserInfo).NotEmpty().When(data => data.SelectVerifyType == "phone").WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Phone_Number).NotNull().When(data => data.SelectVerifyType == "phone").WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Phone_Number).Matches(@"^(13[0-9]|14[01456879]|15[0-35-9]|16[2567]|17[0-8]|18[0-9]|19[0-35-9])\d{8}$").When(data => data.SelectVerifyType == "phone").WithMessage(Assets.LanguageSourse.Language.Enter_a_Valid_Phone_Number);
        }
    }
}
