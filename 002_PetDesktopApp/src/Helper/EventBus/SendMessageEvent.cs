using PetDesktopApp.Domain.Model;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 消息已发出
/// </summary>
public class SendMessageEvent : PubSubEvent<SendMessageInfo>
{
}

public class SendMessageInfo
{
    public string MsgId { get; set; }
    /// <summary>
    /// The property name is spelled MasgType; its type is VolcMsgRequest.MsgType.
    /// </summary>
    public VolcMsgRequest.MsgType MasgType { get; set; }
    public MessageConent SendMessageText { get; set; }
}
