using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper.ActivityMonitor
{
    /// <summary>
    /// 系统最后一次键盘/鼠标输入的时刻
    /// </summary>
    public class ActivityMonitorHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct LASTINPUTINFO
        {
            /// <summary>
            /// Must be set to the struct size (8 bytes) before calling, or the call fails.
            /// </summary>
            public uint cbSize;
            /// <summary>最后输入时的 TickCount</summary>
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        public static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
    }
}
