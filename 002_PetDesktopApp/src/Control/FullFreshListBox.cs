using PetDesktopApp.Helper;

namespace PetDesktopApp.Control;

/// <summary>
///     全自动刷新ListBox
///     滚动条拖动到顶部时执行PullFreshCommand，执行完后，滚动到原来显示的第一个Item，这样就有刷新数据的效果了
/// </summary>
public class FullFreshListBox : ListBox
{
    #region Fields

    private TextBlock loadingTb;

    private ScrollViewer innerScrollViewer;

    #endregion

    #region DependencyProperty

    /// <summary>
    ///     The pull fresh command property
    /// </summary>
    public static readonly DependencyProperty PullFreshCommandProperty = DependencyProperty.Register(
        nameof(PullFreshCommand), typeof(ICommand), typeof(FullFreshListBox),
        new PropertyMetadata(null));

    /// <summary>
    ///     The can pull fresh property
    /// </summary>
    public static readonly DependencyProperty CanPullFreshProperty = DependencyProperty.Register(
        nameof(CanPullFresh), typeof(bool), typeof(FullFreshListBox), new PropertyMetadata(true));

    #endregion

    #region DependencyProperty

    /// <summary>
    /// Gets or sets the on pull fresh.
    /// </summary>
    /// <value>
    /// The pull fresh command.
    /// </value>
    public ICommand PullFreshCommand
    {
        get => (ICommand)GetValue(PullFreshCommandProperty);
        set => SetValue(PullFreshCommandProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="FullFreshListBox" /> can pull fresh.
    /// </summary>
    /// <value>
    ///   <c>true</c> if can pull fresh; otherwise, <c>false</c>.
    /// </value>
    public bool CanPullFresh
    {
        get => (bool)GetValue(CanPullFreshProperty);
        set => SetValue(CanPullFreshProperty, value);
    }

    #endregion

    static FullFreshListBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(FullFreshListBox),
            new FrameworkPropertyMetadata(typeof(FullFreshListBox)));
    }

    /// <summary>
    /// The template must contain parts named "innerScrollViewer" and "loadingTb". Without them, the
    /// event hookup below and the refresh handler throw.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        loadingTb = GetTemplateChild("loadingTb") as TextBlock;
        innerScrollViewer = GetTemplateChild("innerScrollViewer") as ScrollViewer;
        innerScrollViewer.ScrollChanged += InnerScrollViewerScrollChanged;
    }

    private async void InnerScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // VerticalChange != 0 skips ScrollChanged events at the top that were raised by extent or
        // viewport changes rather than by a real scroll.
        if (e.VerticalOffset == 0 // 下拉，拖到顶部
            && e.VerticalChange != 0
            && CanPullFresh
            && PullFreshCommand != null) // 判断条件

            if (PullFreshCommand.CanExecute(null)) // 如果能执行
            {
                loadingTb.Visibility = Visibility.Visible; // Loading显示
                object lastItem = null;
                // The current first item is captured before refreshing. If new items are inserted
                // above it, scrolling back to it keeps the user's place.
                if (Items != null && Items.Count > 0)
                    lastItem = Items[0];

                // An async command is awaited, so the loading text stays up until it finishes. A
                // plain command hides the text as soon as Execute returns.
                if (PullFreshCommand is IAsyncCommand command)
                    await command.ExecuteAsync(null);
                else
                    PullFreshCommand?.Execute(null);

                if (lastItem != null)
                    ScrollIntoView(lastItem);

                loadingTb.Visibility = Visibility.Collapsed; // Loading隐藏
            }
    }
}
