/*
 * Loading indicator user control built in its XAML; it exposes FillColor, a color property that
 * defaults to black.
 */
namespace PetDesktopApp.Control;

/// <summary>
///     LoadingWeb.xaml 的交互逻辑
/// </summary>
public partial class LoadingWeb : UserControl
{
    public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor",
        typeof(Color), typeof(LoadingWeb), new PropertyMetadata(Colors.Black));

    public LoadingWeb()
    {
        InitializeComponent();
    }

    public Color FillColor
    {
        get => (Color)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }
}
