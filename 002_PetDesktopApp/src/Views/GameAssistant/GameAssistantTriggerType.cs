namespace PetDesktopApp.Views.GameAssistant
{
    /// <summary>
    /// 游戏助手播放器从哪里打开: 聊天页或桌面窗口
    /// </summary>
    public enum GameAssistantTriggerType
    {
        IM,
        Windows
    }
}
