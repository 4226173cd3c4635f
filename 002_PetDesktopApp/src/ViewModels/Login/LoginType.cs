using PetDesktopApp.Helper.Attribute;

namespace PetDesktopApp.ViewModels.Login
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginType
    {
        [PrismRegionNavigate("PhoneLogin")]
        ByPhone,
        [PrismRegionNavigate("UsernameLogin")]
        ByAccount,
        [PrismRegionNavigate("JpEmailLogin")]
        ByEmail,
        [PrismRegionNavigate("JpUsernameLogin")]
        ByJpUsername
    }

    /// <summary>
    /// 三方登录/绑定的类型: 登录用 WX/QQ，设置页绑定用 VerifyWX/VerifyQQ
    /// </summary>
    public enum TripartitleLoginType
    {
        WX,
        QQ,
        VerifyWX,
        VerifyQQ
    }
}
