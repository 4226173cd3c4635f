using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace PetClient.Helper
{
    /// <summary>
    /// 检查 WebView2 运行时，缺失时下载微软的安装引导程序静默安装
    /// </summary>
    public static class WebView2AutoInstaller
    {
        private const string BootstrapperUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";

        public static bool IsNeedInstallOrUpdateWebview2()
        {
            try
            {
                return string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (WebView2RuntimeNotFoundException)
            {
                return true;
            }
        }

        public static async Task Webview2Repair()
        {
            string setupFile = Path.Combine(Path.GetTempPath(), "MicrosoftEdgeWebview2Setup.exe");
            using (var client = new HttpClient())
            using (var file = File.Create(setupFile))
            {
                await (await client.GetStreamAsync(BootstrapperUrl)).CopyToAsync(file);
            }
            using var process = Process.Start(new ProcessStartInfo(setupFile, "/silent /install") { UseShellExecute = true });
            await process.WaitForExitAsync();
        }
    }
}
