using Prism.Events;

namespace PetDesktopApp.Helper.Activity;

/// <summary>
/// 网页请求打开活动邮箱
/// </summary>
public class OpenActivityEmailEvent : PubSubEvent<OpenActivityEmailInfo>
{
}

/// <summary>
/// Payload of OpenActivityEmailEvent; both fields are plain strings as received.
/// </summary>
public class OpenActivityEmailInfo
{
    public string EmailId { get; set; }
    public string From { get; set; }
}
