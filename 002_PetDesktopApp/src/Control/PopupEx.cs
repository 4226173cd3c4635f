using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace PetDesktopApp.Control;

/// <summary>
/// 可设置是否置顶的 Popup (WPF 的 Popup 总是置顶)
/// </summary>
public class PopupEx : Popup
{
    /// <summary>
    /// Defaults to true, the same as a plain Popup.
    /// </summary>
    public static readonly DependencyProperty IsTopMostProperty =
        DependencyProperty.Register(nameof(IsTopMost), typeof(bool), typeof(PopupEx),
            new PropertyMetadata(true, (d, e) => ((PopupEx)d).ApplyTopMost()));

    private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
    private const uint SWP_NOSIZE_NOMOVE_NOACTIVATE = 0x0001 | 0x0002 | 0x0010;

    public bool IsTopMost
    {
        get => (bool)GetValue(IsTopMostProperty);
        set => SetValue(IsTopMostProperty, value);
    }

    /// <summary>
    /// The popup's window exists only after opening, so the setting is applied again each time it
    /// opens.
    /// </summary>
    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        ApplyTopMost();
    }

    private void ApplyTopMost()
    {
        // No HwndSource while closed. Setting the property then only takes effect on the next
        // open.
        if (Child != null && PresentationSource.FromVisual(Child) is HwndSource source)
        {
            SetWindowPos(source.Handle, IsTopMost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOACTIVATE);
        }
    }

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
}
