/*
 * Code-behind for the common settings page, which binds to a SetViewModel resolved from
 * Global.Container and posts SETTING_COMMON_PAGE through VolcDataRequestManager whenever the page
 * raises Loaded.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetCommonPage.xaml 的交互逻辑
/// </summary>
public partial class SetCommonPage : Page
{
    public SetCommonPage()
    {
        InitializeComponent();
        DataContext = Global.Container.Resolve<SetViewModel>();

        Loaded += SetCommonPage_Loaded;
    }

    private void SetCommonPage_Loaded(object sender, RoutedEventArgs e)
    {

      VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_COMMON_PAGE);

    }
}
