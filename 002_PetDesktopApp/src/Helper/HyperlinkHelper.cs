using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Helper
{
    public static class HyperlinkHelper
    {
        /// <summary>
        /// 用系统关联的程序打开链接(网页、steam:// 等)
        /// </summary>
        public static void OpenLink(string link)
        {
            try
            {
                // On .NET, UseShellExecute must be true for a URL or protocol to open in its
                // handler. Errors are only logged, never thrown.
                Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "open link failed: " + link);
            }
        }
    }
}
