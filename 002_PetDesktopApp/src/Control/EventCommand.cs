namespace PetDesktopApp.Control;

/// <summary>
/// 把 Loaded/Unloaded/Closed 事件转成视图模型的命令, 命令参数是触发事件的元素 (窗口、PasswordBox…)
/// </summary>
public static class EventCommand
{
    /// <summary>
    /// Detach then attach, so setting the property repeatedly still leaves exactly one handler. The
    /// command itself is read when the event fires.
    /// </summary>
    public static readonly DependencyProperty LoadedProperty = DependencyProperty.RegisterAttached(
        "Loaded", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null, (d, e) =>
        {
            // Throws InvalidCastException on anything that is not a FrameworkElement.
            var element = (FrameworkElement)d;
            element.Loaded -= OnLoaded;
            element.Loaded += OnLoaded;
        }));

    public static readonly DependencyProperty UnloadedProperty = DependencyProperty.RegisterAttached(
        "Unloaded", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null, (d, e) =>
        {
            var element = (FrameworkElement)d;
            element.Unloaded -= OnUnloaded;
            element.Unloaded += OnUnloaded;
        }));

    /// <summary>
    /// Only usable on a Window. Other elements fail the cast.
    /// </summary>
    public static readonly DependencyProperty ClosedProperty = DependencyProperty.RegisterAttached(
        "Closed", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null, (d, e) =>
        {
            var window = (Window)d;
            window.Closed -= OnClosed;
            window.Closed += OnClosed;
        }));

    public static ICommand GetLoaded(DependencyObject d) => (ICommand)d.GetValue(LoadedProperty);

    public static void SetLoaded(DependencyObject d, ICommand value) => d.SetValue(LoadedProperty, value);

    public static ICommand GetUnloaded(DependencyObject d) => (ICommand)d.GetValue(UnloadedProperty);

    public static void SetUnloaded(DependencyObject d, ICommand value) => d.SetValue(UnloadedProperty, value);

    public static ICommand GetClosed(DependencyObject d) => (ICommand)d.GetValue(ClosedProperty);

    public static void SetClosed(DependencyObject d, ICommand value) => d.SetValue(ClosedProperty, value);

    /// <summary>
    /// The sender is passed as the parameter. Execute is skipped when the property is null.
    /// </summary>
    private static void OnLoaded(object sender, RoutedEventArgs e) => GetLoaded((DependencyObject)sender)?.Execute(sender);

    private static void OnUnloaded(object sender, RoutedEventArgs e) => GetUnloaded((DependencyObject)sender)?.Execute(sender);

    private static void OnClosed(object sender, EventArgs e) => GetClosed((DependencyObject)sender)?.Execute(sender);
}
