using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper
{
    public static class WindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>
        /// 还原、激活并提到其它窗口之前；尚未显示的窗口在加载后再做
        /// </summary>
        public static void BringToFront(Window window)
        {
            // Before Loaded there is no native window to activate, so the call is repeated once
            // the window has loaded.
            if (!window.IsLoaded)
            {
                window.Loaded += (s, e) => BringToFront(window);
                return;
            }
            if (window.WindowState == WindowState.Minimized)
            {
                // Restored first so the window is visible when it is activated.
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            bool topmost = window.Topmost;
            // Setting Topmost to true raises the window above the others; restoring the old value
            // keeps its own topmost setting unchanged.
            window.Topmost = true;
            window.Topmost = topmost;
            window.Focus();
        }

        /// <summary>
        /// 鼠标的屏幕坐标(像素)
        /// </summary>
        public static Point GetMousePosition()
        {
            // If the call fails, the point stays at 0,0. Values are physical pixels, not WPF
            // units, so under DPI scaling they differ from WPF coordinates.
            GetCursorPos(out var point);
            return new Point(point.X, point.Y);
        }
    }
}
