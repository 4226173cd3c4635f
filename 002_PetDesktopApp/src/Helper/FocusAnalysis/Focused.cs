using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper.FocusAnalysis
{
    /// <summary>
    /// 专注判断用到的前台窗口查询
    /// </summary>
    public static class Focused
    {
        /// <summary>
        /// Each call checks whichever window is in the foreground at that moment.
        /// </summary>
        public static class InputFocusHelper
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct GUITHREADINFO
            {
                /// <summary>
                /// Must hold the struct size before GetGUIThreadInfo runs, or the call fails.
                /// </summary>
                public int cbSize;
                public int flags;
                public IntPtr hwndActive, hwndFocus, hwndCapture, hwndMenuOwner, hwndMoveSize, hwndCaret;
                public int caretLeft, caretTop, caretRight, caretBottom;
            }

            [DllImport("user32.dll")]
            private static extern IntPtr GetForegroundWindow();

            [DllImport("user32.dll")]
            private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);

            [DllImport("user32.dll")]
            private static extern bool GetGUIThreadInfo(uint threadId, ref GUITHREADINFO info);

            /// <summary>
            /// 前台窗口属于该进程(进程名，不带扩展名)，且其中有输入光标
            /// </summary>
            public static bool IsInputFocused(string processName)
            {
                // No foreground window or an invalid handle gives thread 0, which counts as not
                // focused.
                uint thread = GetWindowThreadProcessId(GetForegroundWindow(), out int processId);
                if (thread == 0)
                {
                    return false;
                }
                try
                {
                    // GetProcessById throws ArgumentException if the process has already exited,
                    // which also counts as not focused.
                    using var process = Process.GetProcessById(processId);
                    // ProcessName has no ".exe", so callers pass a bare name, compared
                    // case-insensitively.
                    if (!string.Equals(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                catch (ArgumentException)
                {
                    return false;
                }
                var info = new GUITHREADINFO { cbSize = Marshal.SizeOf<GUITHREADINFO>() };
                // hwndCaret is non-zero only while a control in that GUI thread shows a text
                // caret.
                return GetGUIThreadInfo(thread, ref info) && info.hwndCaret != IntPtr.Zero;
            }
        }
    }
}
