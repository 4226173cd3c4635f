using PetDesktopApp.ViewModels.Login;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// QQ/微信绑定的结果
/// </summary>
public class QQOrWXVerifyEvent : PubSubEvent<QQOrWXVerifyInfo>
{
}

public class QQOrWXVerifyInfo
{
    public TripartitleLoginType type { get; set; }
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// Data is an untyped object; subscribers must cast it themselves.
    /// </summary>
    public object Data { get; set; }
}
