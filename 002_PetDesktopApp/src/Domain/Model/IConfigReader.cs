namespace PetDesktopApp.Domain.Model
{
    /// <summary>
    /// 读取本地设置(由 Config 实现)
    /// </summary>
    public interface IConfigReader
    {
        /// <summary>
        /// Setters are part of the interface; changes reach config.json only when
        /// ConfigReaderProvider.Save runs.
        /// </summary>
        string DistributionSource { get; set; }
        string WebIDSource { get; set; }
        bool IsFirstRunKey { get; set; }
        bool Screenshot { get; set; }
        bool IsCharactorTopmost { get; set; }
        string SenderId { get; set; }
        string ReciverId { get; set; }
        string ApiServer { get; set; }
        string UILanguage { get; set; }
        int Volume { get; set; }
        bool IsVolumeOpen { get; set; }
        /// <summary>
        /// Hotkey sets may be null; Load starts each one at Alt plus a letter.
        /// </summary>
        HotKeyInfo? InputHotKeySet { get; set; }
        HotKeyInfo? TouchHeadHotKeySet { get; set; }
        HotKeyInfo? MinGameAssistantHotKeySet { get; set; }
        HotKeyInfo? StopTalkHotKeySet { get; set; }
        string NotShowReloadTopicDialog { get; set; }
        bool IsFocusable { get; set; }
        bool IsShowNotificationDetail { get; set; }
        bool IsPlayNotificationSound { get; set; }
        string ai_tool_first_network { get; set; }
    }
}
