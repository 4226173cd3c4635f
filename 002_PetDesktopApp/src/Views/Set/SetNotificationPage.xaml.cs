/*
 * Code-behind for the notification settings page; it only builds its XAML and binds it to a
 * SetViewModel from Global.Container, posting no page event.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.Views.Set;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetNotificationPage.xaml 的交互逻辑
/// </summary>
public partial class SetNotificationPage : Page
{
    public SetNotificationPage()
    {
        InitializeComponent();
        DataContext = Global.Container.Resolve<SetViewModel>();
    }
}
