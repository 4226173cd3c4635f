using System.Text.Json.Serialization;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// 通知回调的用户操作(JSON 中为名称字符串)
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter<LZNotificationActionType>))]
    public enum LZNotificationActionType
    {
        /// <summary>
        /// Written and read by member name, so renaming a member changes the JSON value.
        /// </summary>
        close,
        click_button,
        click_blank
    }

    /// <summary>
    /// 通知点击回调类型
    /// </summary>
    public enum LZNotificationType
    {
        /// <summary>
        /// Values are explicit. Keep them when adding or reordering members.
        /// </summary>
        ShowMainWindow = 1,
        OpenBrowser = 2,
        SwitchTab = 3,
        Html = 4
    }

    /// <summary>
    /// 渠道用户状态
    /// </summary>
    public enum OemUserStatus
    {
        /// <summary>
        /// Implicit values 0, 1, 2. Reordering changes them.
        /// </summary>
        UnLogin,
        UnBindPhone,
        Login
    }

    /// <summary>
    /// 渠道进程间通信的错误码
    /// </summary>
    public enum IpcErrorCode
    {
    }
}
