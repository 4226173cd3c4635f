/*
 * Code-behind for the privacy settings page, which binds to a SetViewModel resolved from
 * Global.Container and posts SETTING_PRIVACY_PAGE through VolcDataRequestManager each time the
 * page raises Loaded.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetPrivacyPage.xaml 的交互逻辑
/// </summary>
public partial class SetPrivacyPage : Page
{
    public SetPrivacyPage()
    {
        InitializeComponent();
        DataContext = Global.Container.Resolve<SetViewModel>();

        Loaded += SetPrivacyPage_Loaded;
    }
    private void SetPrivacyPage_Loaded(object sender, RoutedEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_PRIVACY_PAGE);
    }
}
