/*
 * Four prompt-message categories, each tagged with a Description attribute holding its display
 * label.
 */
using System.ComponentModel;

namespace PetDesktopApp.Control
{
    /// <summary>
    /// 通知提示消息类别
    /// </summary>
    public enum NotifyType
    {
        [Description("错误")]
        Error,

        [Description("警告")]
        Warning,


        [Description("提示信息")]
        Info,

        [Description("询问信息")]
        Question
    }
}
