using System.Windows.Markup;

namespace PetDesktopApp.Control.Overlay;

/// <summary>
/// 把内容放在所属窗口之上的透明窗口里, 占据本控件的位置, 可盖住网页等原生子窗口
/// </summary>
[ContentProperty(nameof(Content))]
public class OverlayControl : FrameworkElement, IDisposable
{
    public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register(nameof(Content), typeof(object), typeof(OverlayControl),
            new PropertyMetadata(null, (d, e) => ((OverlayControl)d).Update()));

    private Window host;

    public OverlayControl()
    {
        // The host window exists only while loaded, visible and with content. Every change
        // re-checks all three.
        Loaded += (s, e) => Update();
        // Unloading closes the host window. A later Loaded builds a new one.
        Unloaded += (s, e) => Dispose();
        IsVisibleChanged += (s, e) => Update();
        // Keeps the host window on this control's spot whenever layout moves it.
        LayoutUpdated += (s, e) => Place();
    }

    public object Content
    {
        get => GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    private void Update()
    {
        if (!IsLoaded || !IsVisible || Content == null)
        {
            host?.Hide();
            return;
        }
        if (host == null)
        {
            // The Owner keeps the host above its window and minimizes with it. ShowActivated false
            // leaves focus where it was.
            host = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                Owner = Window.GetWindow(this),
            };
            // Moving the owner raises no LayoutUpdated here, so this subscription follows it.
            host.Owner.LocationChanged += (s, e) => Place();
        }
        host.Content = Content;
        Place();
        host.Show();
    }

    private void Place()
    {
        var source = PresentationSource.FromVisual(this);
        // Not attached to a window yet, so there is no place to compute.
        if (host == null || source?.CompositionTarget == null)
        {
            return;
        }
        // PointToScreen gives device pixels, while Left and Top use device-independent units. At
        // 150% scaling, 300 px becomes 200.
        var topLeft = source.CompositionTarget.TransformFromDevice.Transform(PointToScreen(new Point()));
        host.Left = topLeft.X;
        host.Top = topLeft.Y;
        host.Width = ActualWidth;
        host.Height = ActualHeight;
    }

    /// <summary>
    /// 关闭覆盖窗口
    /// </summary>
    public void Dispose()
    {
        if (host != null)
        {
            // Detach the content first, so it can be given to another host without a second
            // logical parent.
            host.Content = null;
            host.Close();
            host = null;
        }
    }
}
