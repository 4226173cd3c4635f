namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 承载网页的控件
    /// </summary>
    public interface ICommonWebView
    {
        /// <summary>
        /// When IsPostAsJson is true, msg must already be valid JSON text.
        /// </summary>
        void PostWebMessage(string msg, bool IsPostAsJson = false);
    }
}
