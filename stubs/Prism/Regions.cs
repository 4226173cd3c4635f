// Stand-in for the Prism package (Prism.Regions): not the real library.
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public interface IRegionManager
{
    /// <summary>Shows the view registered for navigation as <paramref name="target"/> in the region.</summary>
    void RequestNavigate(string regionName, string target);
}

/// <summary>A region is a ContentControl carrying RegionName inside the element this manager is set on (any window for the global one).</summary>
public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty =
        DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));

    public static readonly DependencyProperty RegionManagerProperty =
        DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager),
            new PropertyMetadata(null, (d, e) =>
            {
                if (e.NewValue is RegionManager manager)
                {
                    manager._host = d;
                }
            }));

    /// <summary>Views already created in each region, by navigation name: navigating back activates the same view.</summary>
    private static readonly ConditionalWeakTable<ContentControl, Dictionary<string, object>> RegionViews = new();

    private DependencyObject _host;

    public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

    public static IRegionManager GetRegionManager(DependencyObject element) => (IRegionManager)element.GetValue(RegionManagerProperty);

    public static void SetRegionManager(DependencyObject element, IRegionManager value) => element.SetValue(RegionManagerProperty, value);

    public IRegionManager CreateRegionManager() => new RegionManager();

    public void RequestNavigate(string regionName, string target)
    {
        var roots = _host != null ? new[] { _host } : Application.Current.Windows.Cast<DependencyObject>();
        var region = roots.Select(r => Find(r, regionName)).FirstOrDefault(c => c != null);
        if (region != null)
        {
            var views = RegionViews.GetOrCreateValue(region);
            if (!views.TryGetValue(target, out var view))
            {
                views[target] = view = ContainerLocator.Container.Resolve(typeof(object), target);
            }
            region.Content = view;
        }
    }

    private static ContentControl Find(DependencyObject element, string regionName)
    {
        if (element is ContentControl control && GetRegionName(control) == regionName)
        {
            return control;
        }
        foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
        {
            var found = Find(child, regionName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
