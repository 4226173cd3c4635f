using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels;

namespace PetDesktopApp.Helper.AppWatcher
{
    /// <summary>
    /// 宿主推送的游戏进程启动/退出通知: 有游戏进程在运行时主界面处于游戏模式
    /// </summary>
    public class AppWatchHelper : IAppWatch
    {
        /// <summary>
        /// processType 为此值表示进程启动，其它值表示退出
        /// </summary>
        public const int ProcessStarted = 1;

        /// <summary>
        /// Keyed by process id, so a repeated start for one id counts once, and an exit for an
        /// unknown id changes nothing.
        /// </summary>
        private readonly Dictionary<int, string> _running = new();

        public void OnProcessChange(int processId, string processName, int processType)
        {
            bool inGame;
            lock (_running)
            {
                if (processType == ProcessStarted)
                {
                    _running[processId] = processName;
                }
                else
                {
                    _running.Remove(processId);
                }
                // Computed inside the lock so the mode matches the set this change produced.
                inGame = _running.Count > 0;
            }
            LogUtil.LogInfo($"process {processName}({processId}) type {processType}, in game: {inGame}");
            // Runs outside the lock; the UI update is only queued.
            SetGameMode(inGame);
        }

        /// <summary>
        /// 不再跟踪已知的进程，退出游戏模式
        /// </summary>
        public void Stop()
        {
            lock (_running)
            {
                _running.Clear();
            }
            // Called after clearing, so game mode always ends false.
            SetGameMode(false);
        }

        private static void SetGameMode(bool inGame)
        {
            // Posted without waiting. Nothing happens once Application.Current is gone, for
            // example during shutdown.
            Application.Current?.Dispatcher.BeginInvoke(() => Global.Container.Resolve<MainWindowViewModel>().IsInGameMode = inGame);
        }
    }
}
