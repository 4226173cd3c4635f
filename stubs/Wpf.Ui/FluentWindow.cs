// Stand-in for the WPF-UI package (Wpf.Ui): a plain WPF window.
using System.Windows;

namespace Wpf.Ui.Controls;

public class FluentWindow : Window
{
    public static readonly DependencyProperty ExtendsContentIntoTitleBarProperty = DependencyProperty.Register(
        nameof(ExtendsContentIntoTitleBar), typeof(bool), typeof(FluentWindow),
        new PropertyMetadata(false, (d, e) => ((Window)d).WindowStyle = (bool)e.NewValue ? WindowStyle.None : WindowStyle.SingleBorderWindow));

    /// <summary>Drops the system title bar; the content's TitleBar takes its place.</summary>
    public bool ExtendsContentIntoTitleBar
    {
        get => (bool)GetValue(ExtendsContentIntoTitleBarProperty);
        set => SetValue(ExtendsContentIntoTitleBarProperty, value);
    }
}
