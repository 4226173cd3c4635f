namespace PetDesktopApp.Domain.Model
{
    /// <summary>
    /// 与角色的交互方式(埋点 clickType)
    /// </summary>
    public enum CharacterInteractiveType
    {
        LeftClick,
        TalkShortKey,
        GameMiniShortKey,
        StopTalkShortKey,
        TouchHeadShortKey
    }

    /// <summary>
    /// 环形菜单点击的按钮(埋点 clickType)
    /// </summary>
    public enum circlePanelClickType
    {
        Login,
        Role,
        IM,
        Task,
        Set,
        Sleep,
        CancleMute,
        OpenMute,
        OpenScreen,
        CloseScreen
    }

    /// <summary>
    /// 收到的消息是回复还是推荐话题
    /// </summary>
    public enum ReceiveMessageType
    {
        ReplyMessage,
        RecommandTopic
    }

    /// <summary>
    /// 退出弹窗的选择, 未选择时为 0
    /// </summary>
    public enum ExitModel
    {
        Confirm = 1
    }
}
