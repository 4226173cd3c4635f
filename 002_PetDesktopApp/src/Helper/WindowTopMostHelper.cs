using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 定时把窗口重新置顶，防止被后来的置顶窗口(如全屏游戏)盖住
    /// </summary>
    public static class WindowTopMostHelper
    {
        private static readonly IntPtr HWND_TOPMOST = new(-1);
        /// <summary>
        /// Keeps the position and size, and does not activate the window, so focus is not taken.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOACTIVATE = 0x0010;
        /// <summary>
        /// Holding each Timer here keeps it referenced; an unreferenced Timer can be collected and
        /// stop firing.
        /// </summary>
        private static readonly Dictionary<nint, Timer> _checks = new();

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        public static void StartTopMostCheck(nint hwnd)
        {
            lock (_checks)
            {
                if (!_checks.ContainsKey(hwnd))
                {
                    // Runs immediately, then every second. Starting again for the same hwnd is
                    // ignored.
                    _checks[hwnd] = new Timer(_ => SetWindowPos(hwnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE),
                        null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
                }
            }
        }

        public static void StopTopMostCheck(nint hwnd)
        {
            lock (_checks)
            {
                // Stopping an hwnd that has no check is a no-op.
                if (_checks.Remove(hwnd, out var timer))
                {
                    timer.Dispose();
                }
            }
        }
    }
}
