using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 扫码页跳转回调带回的授权码
/// </summary>
public class WXJumpRedirectEvent : PubSubEvent<WXJumpRedirectInfo>
{
}

/// <summary>
/// A plain holder; both properties stay null until they are set.
/// </summary>
public class WXJumpRedirectInfo
{
    public string Code { get; set; }
    public string State { get; set; }
}
