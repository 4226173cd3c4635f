/*
 * Window base class for dialogs with a custom chrome. Its look comes from a default style keyed to
 * this type, and its close and minimize buttons work through the system commands bound in the
 * constructor. CaptionHeight is copied into the WindowChrome that the style attaches: first when
 * the template is applied, then on each later change. Values set before the template exists wait
 * in the property until OnApplyTemplate copies them over.
 */
using System.Windows.Shell;

namespace PetDesktopApp.Control;

/// <summary>
///     自定义组件
/// </summary>
public class DialogWindow : Window
{
    /// <summary>
    /// Defaults to 70; the change callback copies it into the chrome's draggable caption height.
    /// </summary>
    public static readonly DependencyProperty CaptionHeightProperty =
        DependencyProperty.Register("CaptionHeight", typeof(int), typeof(DialogWindow),
            new PropertyMetadata(70, OnCaptionHeightChanged));

    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(DialogWindow),
            new PropertyMetadata(new CornerRadius(0, 0, 0, 0)));

    /// <summary>
    /// Defaults to 14 above and 40 to the right, the same default the minimize button margin below
    /// uses.
    /// </summary>
    public static readonly DependencyProperty CloaseBtnMarginProperty =
        DependencyProperty.Register("CloaseBtnMargin", typeof(Thickness), typeof(DialogWindow),
            new PropertyMetadata(new Thickness(0, 14, 40, 0)));

    public static readonly DependencyProperty MinizeBtnMarginProperty =
        DependencyProperty.Register("MinizeBtnMargin", typeof(Thickness), typeof(DialogWindow),
            new PropertyMetadata(new Thickness(0, 14, 40, 0)));

    // 内部窗口组件
    private WindowChrome innerWindowChrome;

    public DialogWindow()
    {
        // Lets any element in the template invoke CloseWindowCommand or MinimizeWindowCommand and
        // have it act on this window.
        CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindow));
        CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, MinWindow));
    }

    public int CaptionHeight
    {
        get => (int)GetValue(CaptionHeightProperty);
        set => SetValue(CaptionHeightProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public Thickness CloaseBtnMargin
    {
        get => (Thickness)GetValue(CloaseBtnMarginProperty);
        set => SetValue(CloaseBtnMarginProperty, value);
    }

    public Thickness MinizeBtnMargin
    {
        get => (Thickness)GetValue(MinizeBtnMarginProperty);
        set => SetValue(MinizeBtnMarginProperty, value);
    }

    static DialogWindow()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogWindow),
            new FrameworkPropertyMetadata(typeof(DialogWindow)));
    }

    public static void OnCaptionHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Before OnApplyTemplate runs the chrome field is null, so early changes are skipped here
        // and applied there instead.
        if (d is DialogWindow wnd && wnd.innerWindowChrome != null) wnd.innerWindowChrome.CaptionHeight = (int)e.NewValue;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Reads the WindowChrome attached to this window, expected to be set by the style, and
        // syncs the current CaptionHeight into it.
        innerWindowChrome = WindowChrome.GetWindowChrome(this);
        innerWindowChrome.CaptionHeight = CaptionHeight;
    }

    private void CloseWindow(object target, ExecutedRoutedEventArgs e)
    {
        SystemCommands.CloseWindow(this);
    }

    private void MinWindow(object target, ExecutedRoutedEventArgs e)
    {
        SystemCommands.MinimizeWindow(this);
    }
}
