namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 收到消息的扩展类型
/// </summary>
public enum MessageExtType
{
    /// <summary>
    /// Normal is 0, the value of any unset MessageExtType.
    /// </summary>
    Normal,
    TextMessage,
    RecommandTopic,
    HtmlVideo,
    ThinkingMessage
}
