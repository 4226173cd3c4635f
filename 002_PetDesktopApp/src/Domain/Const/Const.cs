/*
 * Holds the file names used to store account, token, phone, login-type and email data.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace PetDesktopApp.Domain.Const;

public class Const
{
    /// <summary>
    /// Static readonly values are read at run time rather than copied into callers.
    /// </summary>
    public static readonly string IsoAccountFile = "account.data";
    public static readonly string IsoTokenFile = "token.data";
    public static readonly string IsPhoneFile = "phone.data";
    public static readonly string IsLoginTypeFile = "logintype.data";
    public static readonly string IsEmailFile = "email.data";
}
