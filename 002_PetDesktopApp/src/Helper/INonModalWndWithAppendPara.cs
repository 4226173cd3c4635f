namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 已打开的非模态窗口再次被打开时，接收新的参数
    /// </summary>
    public interface INonModalWndWithAppendPara
    {
        /// <summary>
        /// para is the parameter from the latest request to open the window.
        /// </summary>
        void OnActive(object para);
    }
}
