using System.Runtime.InteropServices;

namespace PetDesktopApp.Control.Overlay;

/// <summary>
/// 窗口句柄的 Win32 调用
/// </summary>
public static class HwndHostEx
{
    /// <summary>
    /// Index of the extended window style, for GetWindowLong and SetWindowLong.
    /// </summary>
    public const int GWL_EXSTYLE = -20;
    /// <summary>
    /// Keeps the window from becoming active when clicked.
    /// </summary>
    public const int WS_EX_NOACTIVATE = 0x08000000;

    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);
}
