// Stand-in for the WPF-UI package (Wpf.Ui): a plain WPF menu list beside a frame showing the chosen page.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Wpf.Ui.Controls;

public delegate void TypedEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);

public class NavigationViewItem : ContentControl
{
    /// <summary>Tag that <see cref="NavigationView.Navigate"/> looks for.</summary>
    public string TargetPageTag { get; set; }

    /// <summary>Page type asked from the page service.</summary>
    public Type TargetPageType { get; set; }

    public IList MenuItems { get; set; } = new List<object>();
}

public class NavigationView : Control
{
    public static readonly DependencyProperty MenuItemsSourceProperty = DependencyProperty.Register(
        nameof(MenuItemsSource), typeof(object), typeof(NavigationView),
        new PropertyMetadata(null, (d, e) => ((NavigationView)d).FillMenu()));

    readonly ListBox menu = new() { MinWidth = 180 };
    readonly Frame frame = new() { NavigationUIVisibility = NavigationUIVisibility.Hidden };
    readonly DockPanel root = new();
    IPageService pageService;

    public NavigationView()
    {
        DockPanel.SetDock(menu, Dock.Left);
        root.Children.Add(menu);
        root.Children.Add(frame);
        menu.SelectionChanged += (s, e) =>
        {
            if (menu.SelectedItem is NavigationViewItem item && item != SelectedItem)
                Navigate(item.TargetPageTag);
        };
        AddVisualChild(root);
    }

    /// <summary>The menu: <see cref="NavigationViewItem"/>s, each followed in the list by its MenuItems.</summary>
    public object MenuItemsSource { get => GetValue(MenuItemsSourceProperty); set => SetValue(MenuItemsSourceProperty, value); }

    public object SelectedItem { get; private set; }

    public event TypedEventHandler<NavigationView, RoutedEventArgs> SelectionChanged;

    public void SetPageService(IPageService pageService) => this.pageService = pageService;

    /// <summary>Selects the item with this TargetPageTag and shows its page.</summary>
    public bool Navigate(string pageTag)
    {
        // Matches TargetPageTag only; WPF-UI also matches the item's Id.
        var item = menu.Items.OfType<NavigationViewItem>().FirstOrDefault(i => i.TargetPageTag == pageTag);
        if (item == null)
            return false;
        // Without a page service no page is shown here; WPF-UI then creates the page type itself.
        if (item.TargetPageType != null && pageService?.GetPage(item.TargetPageType) is { } page)
            frame.Navigate(page);
        SelectedItem = item;
        menu.SelectedItem = item;
        SelectionChanged?.Invoke(this, new RoutedEventArgs());
        return true;
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => root;

    void FillMenu() => menu.ItemsSource = Flatten(MenuItemsSource as IEnumerable).ToList();

    static IEnumerable<NavigationViewItem> Flatten(IEnumerable items) =>
        items?.OfType<NavigationViewItem>().SelectMany(i => Flatten(i.MenuItems).Prepend(i)) ?? [];
}
