using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using PetDesktopApp.Views.Set;

namespace PetClient.Helper
{
    /// <summary>
    /// 透明窗口只在不透明像素处接收鼠标: 定时把形象网页的截图以极低不透明度铺到图片上，
    /// 让形象区域的点击留在窗口内而不穿透到桌面
    /// </summary>
    public class Webview2ClickThroughPreventer
    {
        private readonly CommonWebviewPage webView;
        private readonly Image image;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public Webview2ClickThroughPreventer(CommonWebviewPage webView, Image image)
        {
            this.webView = webView;
            this.image = image;
            image.Opacity = 0.01;
            image.IsHitTestVisible = false;
            timer.Tick += async (s, e) => await Refresh();
        }

        public void Start()
        {
            timer.Start();
        }

        private async Task Refresh()
        {
            using var ms = new MemoryStream();
            if (!await webView.CapturePreviewAsync(ms))
            {
                return;
            }
            ms.Position = 0;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = ms;
            bitmap.EndInit();
            image.Source = bitmap;
        }
    }
}
