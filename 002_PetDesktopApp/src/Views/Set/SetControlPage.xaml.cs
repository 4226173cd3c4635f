/*
 * Code-behind for the control settings page: it binds to a SetViewModel from Global.Container and
 * posts SETTING_CONTROL_PAGE on Loaded, which repeats whenever the page is loaded into the tree
 * again.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using PetDesktopApp.Views.Set;

namespace PetDesktopApp.Views.Set;
/// <summary>
/// SetControlPage.xaml 的交互逻辑
/// </summary>
public partial class SetControlPage : Page
{
    public SetControlPage()
    {
        InitializeComponent();
        DataContext = Global.Container. Resolve<SetViewModel>( );

        Loaded += SetControlPage_Loaded;
    }

    private void SetControlPage_Loaded(object sender, RoutedEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_CONTROL_PAGE);

    }
}
