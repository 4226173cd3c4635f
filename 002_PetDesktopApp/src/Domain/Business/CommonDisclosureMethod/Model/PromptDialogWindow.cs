using PetDesktopApp.Control.gardelor.LZViews;

namespace PetDesktopApp.Domain.Business.CommonDisclosureMethod.Model;

/// <summary>
/// 渠道版提示弹窗
/// </summary>
public static class PromptDialogWindow
{
    public enum NotifyType
    {
        Error
    }

    /// <param name="showType">非空时通知渠道弹窗已展示(埋点)</param>
    public static MessageBoxResult PromptDialogWindowShow(NotifyType type, string title, string content, MessageBoxButton button,
        bool isShowCloseBtn, string okContent, string cancelContent, string showType)
    {
        // Returns the dialog's result.
        return GardeLorDialogMessageBox.Show(string.Empty, title, content, button, isShowCloseBtn: isShowCloseBtn,
            okContent: okContent, cancelContent: cancelContent, ShowType: showType);
    }
}
