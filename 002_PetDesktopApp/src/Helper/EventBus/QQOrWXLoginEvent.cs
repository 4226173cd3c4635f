using PetDesktopApp.ViewModels.Login;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// QQ/微信扫码登录成功
/// </summary>
public class QQOrWXLoginEvent : PubSubEvent<QQOrWXLoginInfo>
{
}

public class QQOrWXLoginInfo
{
    public TripartitleLoginType type { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    /// <summary>
    /// Nullable, so "not reported" (null) stays distinct from false.
    /// </summary>
    public bool? IsRegister { get; set; }
}
