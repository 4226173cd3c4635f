/*
 * Validates a username string: non-null, non-blank, 2 to 18 characters, not all digits, and
 * without '@'.
 */
using FluentValidation;
using PetDesktopApp.Assets.LanguageSourse;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PetDesktopApp.ViewModels.Popup.POpup
{
    public class UsernameInUserInfoCollectionValidator : AbstractValidator<string>
    {
        public UsernameInUserInfoCollectionValidator()
        {
            //校验用户名
            RuleFor(u => u).NotNull().WithMessage(Language.Enter_a_Valid_Username).NotEmpty().WithMessage(Language.Enter_a_Valid_Username).Length(2, 18).WithMessage(Language.The_Length_has_to_be_between_6To18_digits).Must(u => string.IsNullOrWhiteSpace(u) || !Regex.IsMatch(u, @"^[0-9]*$")).WithMessage(Language.the_user_name_cannot_be_a_pure_number).Must(u => string.IsNullOrWhiteSpace(u) || !u.Contains('@')).WithMessage(Language.the_user_name_cannot_be_included_AT);
        }
    }
}
