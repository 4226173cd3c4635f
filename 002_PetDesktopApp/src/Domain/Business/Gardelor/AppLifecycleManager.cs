/*
 * Schedules a delayed exit of the process. Each call cancels the exit still pending from an
 * earlier call. Unless the pet is interactive or auto-run is on, it then waits the given delay
 * (default 600,000 ms, ten minutes) and exits on the UI thread.
 */
using System.Windows;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Login;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// 豆豆进程生命周期管理
    /// </summary>
    internal class AppLifecycleManager
    {
        /// <summary>
        /// Shared by all calls. Only the newest call's source is live, so each new call resets the
        /// countdown and makes the older wait return without exiting.
        /// </summary>
        private static CancellationTokenSource? _delayExitAppCts;

        /// <summary>
        /// 延时退出进程
        /// </summary>
        public static async void UpdateAppLifecycle(int delayMillisecond = 10 * 60 * 1000)
        {
            try
            {
                //取消对上一次的延时退出进度
                _delayExitAppCts?.Cancel();
                _delayExitAppCts = new CancellationTokenSource();

                //桌宠处于互动模式或已开启自动运行时 不退出
                if (Global.RunModel == RunMode.Interactive || LZNativeCall.GetBrinoroAutoRun())
                {
                    // The earlier countdown is already cancelled here, so switching to interactive
                    // mode stops any pending exit.
                    return;
                }
                await Task.Delay(delayMillisecond, _delayExitAppCts.Token).ContinueWith(t =>
                {
                    if (!t.IsCompleted || t.IsCanceled)
                    {
                        return;
                    }
                    //要退出之前 再次确认应用是否已经启动自动后台任务
                    if (Global.RunModel == RunMode.Interactive || LZNativeCall.GetBrinoroAutoRun())
                    {
                        // The mode or auto-run setting may have changed during the wait, so both
                        // are read again before exiting.
                        return;
                    }
                    // The continuation may run off the UI thread, so the exit goes through the
                    // dispatcher.
                    Application.Current.Dispatcher?.Invoke(() =>
                    {
                        //退出应用程序
                        AppController.AppExit("gardelorH5页面不再活跃或用户取消唤醒10分钟后自动退出");
                    });
                });
            }
            catch (TaskCanceledException)
            {

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, $"keepalive {delayMillisecond}Millisecond and delay exit app error");
            }
        }
    }
}
