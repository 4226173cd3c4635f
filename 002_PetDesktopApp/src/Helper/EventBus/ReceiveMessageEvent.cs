using PetDesktopApp.Domain.Model;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 收到回复或推荐话题
/// </summary>
public class ReceiveMessageEvent : PubSubEvent<ReceiveMessageInfo>
{
}

public class ReceiveMessageInfo
{
    /// <summary>
    /// Tells whether message is a reply or a recommended topic.
    /// </summary>
    public ReceiveMessageType receiveMessageType { get; set; }
    public string message { get; set; }
    public string ContextId { get; set; }
}
