using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.TOS;
using Prism.Events;
using Prism.Ioc;
using AppConfig = PetDesktopApp.Helper.Config;

namespace PetClient.Helper
{
    /// <summary>
    /// 屏幕识别: 开启且前台是列表中的游戏时，定时截屏上传，保存当前游戏和截图的对象 key
    /// </summary>
    public class ScreenshotManager : ContinuousWorker<ScreenshotManager>
    {
        private JArray games;
        private bool isOpen;
        private bool isCapturing;
        private (JToken, string) current;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        public ScreenshotManager() : base(ContinuousWorker.TimerType.ThreadingTimer, TimeSpan.FromMilliseconds(AppConfig.Screenshot.SCREENSHOT_DURATION), null)
        {
            _taskAction = () => Capture();
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ScreenshotSetChange>().Subscribe(arg => isOpen = arg.Value);
        }

        /// <summary>
        /// 读取屏幕识别开关并开始定时截屏
        /// </summary>
        public bool LoadScreenshotSet()
        {
            isOpen = ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().Screenshot;
            Start();
            return isOpen;
        }

        public void NeedScreenListInit(JArray gameInitInfo)
        {
            games = gameInitInfo;
        }

        /// <summary>
        /// (当前游戏, 截图 key)，不在游戏中时为空
        /// </summary>
        public (JToken, string) GetCurrentScreenshot()
        {
            return current;
        }

        private async Task Capture()
        {
            if (isCapturing)
            {
                return;
            }
            isCapturing = true;
            try
            {
                IntPtr hwnd = GetForegroundWindow();
                GetWindowThreadProcessId(hwnd, out uint pid);
                var game = isOpen ? GameEnterExitWatcher.FindGame(games, Process.GetProcessById((int)pid).ProcessName) : null;
                if (game == null)
                {
                    current = default;
                    return;
                }
                using var ms = CaptureScreen(hwnd);
                string key = $"client/screenshot/{AppConfig.AREA}/{Global.UserId}/{Guid.NewGuid():N}.jpg";
                if (await TosHelper.Instance.UploadAsync(key, ms, CancellationToken.None, 1, nameof(Capture)) != null)
                {
                    current = (game, key);
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "screenshot error");
            }
            finally
            {
                isCapturing = false;
            }
        }

        private static MemoryStream CaptureScreen(IntPtr hwnd)
        {
            var bounds = System.Windows.Forms.Screen.FromHandle(hwnd).Bounds;
            using var shot = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(shot))
            {
                g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            }
            int width = Math.Min(bounds.Width, AppConfig.Screenshot.SCREENTSHOT_RESIZE_WIDTH);
            using var resized = new Bitmap(shot, width, bounds.Height * width / bounds.Width);
            var ms = new MemoryStream();
            resized.Save(ms, ImageFormat.Jpeg);
            ms.Position = 0;
            return ms;
        }
    }
}
