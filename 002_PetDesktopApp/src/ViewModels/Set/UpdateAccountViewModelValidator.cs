/*
 * Validates an account-update form by checking its new value according to the verify type it
 * selects, plus its verification code. The view-model validator picks the username, email or phone
 * rule set for NewUpdateInfo by matching VerifyType, so only one applies per check. The three
 * string validators can also be used on their own.
 */
using FluentValidation;
using PetDesktopApp.Assets.LanguageSourse;
using System.Text.RegularExpressions;

namespace PetDesktopApp.ViewModels.Set
{
    public class UpdateAccountViewModelValidator : AbstractValidator<UpdateAccountViewModel>
    {
        public UpdateAccountViewModelValidator()
        {
            //用户名验证
            RuleFor(data => data.NewUpdateInfo)
                .SetValidator(new UsernameValidator())
                .When(d => d.VerifyType == SetViewModel.VerifyTypeNum.UsernameType);
            //邮箱验证
            RuleFor(data => data.NewUpdateInfo)
                .SetValidator(new EmailValidator())
                .When(d => d.VerifyType == SetViewModel.VerifyTypeNum.EmailType);
            //手机号验证
            RuleFor(data => data.NewUpdateInfo)
                .SetValidator(new PhoneValidator())
                .When(d => d.VerifyType == SetViewModel.VerifyTypeNum.PhoneType);

            // The When covers both NotNull and NotEmpty, so the code is required for every verify
            // type except Default.
            RuleFor(data => data.NewUpdateCode).NotNull().WithMessage(Language.Please_Enter_Your_Varification_Code)
                .NotEmpty()
                .When(d => d.VerifyType != SetViewModel.VerifyTypeNum.Default).WithMessage(Language.Please_Enter_Your_Varification_Code);
        }

    }
    public class UsernameValidator : AbstractValidator<string>
    {
        /// <summary>
        /// 用户账号验证规则
        /// </summary>
        public UsernameValidator()
        {
            // FluentValidation's default cascade keeps checking after a failure, so the Must
            // checks skip blank input: Regex.IsMatch would throw on null, and empty input is
            // already reported. Example: "12345" fails the digits-only check, and "a@b" fails the
            // @ check.
            RuleFor(u => u).NotNull().WithMessage(Language.Enter_a_Valid_Username)
                .NotEmpty().WithMessage(Language.Enter_a_Valid_Username)//不能为空
                .Length(2, 18).WithMessage(Language.The_Length_has_to_be_between_6To18_digits)//长度控制在2-18位
                .Must(u => string.IsNullOrWhiteSpace(u) || !Regex.IsMatch(u, @"^[0-9]*$")).WithMessage(Language.the_user_name_cannot_be_a_pure_number)//不能是纯数字
                .Must(u => string.IsNullOrWhiteSpace(u) || !u.Contains('@')).WithMessage(Language.the_user_name_cannot_be_included_AT);//不能包含@字符
        }
    }
    public class EmailValidator : AbstractValidator<string>
    {
        public EmailValidator()
        {
            // 邮箱地址验证
            RuleFor(e => e).NotNull().WithMessage(Language.Please_Enter_Your_Email_Address)
                .NotEmpty().WithMessage(Language.Please_Enter_Your_Email_Address)
                .Matches(@"^[\w.-]+@[\w-]+(\.[\w-]+)+$").WithMessage(Language.the_mailbox_format_is_incorrect);
        }
    }
    public class PhoneValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Accepts exactly eleven digits that start with 1, with no spaces or country prefix.
        /// </summary>
        public PhoneValidator()
        {
            // 手机号验证
            RuleFor(p => p).NotNull().WithMessage(Language.Please_Enter_Your_Phone_Number)
                .NotEmpty().WithMessage(Language.Please_Enter_Your_Phone_Number)
                .Matches(@"^1[0-9]{10}$").WithMessage(Language.Enter_a_Valid_Phone_Number);
        }
    }

}
