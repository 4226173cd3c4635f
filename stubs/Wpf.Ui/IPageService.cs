// Stand-in for the WPF-UI package (Wpf.Ui): page lookup used by NavigationView.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui;

/// <summary>Gives the page NavigationView shows for an item.</summary>
public interface IPageService
{
    T GetPage<T>() where T : class;

    FrameworkElement GetPage(Type pageType);
}
