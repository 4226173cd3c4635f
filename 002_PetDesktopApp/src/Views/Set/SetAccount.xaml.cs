/*
 * Code-behind for the account settings view: it binds to a SetViewModel resolved from
 * Global.Container, posts SETTING_ACCOUNT_PAGE through VolcDataRequestManager on each load, and on
 * unload publishes CloseUpdateOrVerifyAccountWindow through Prism's event aggregator.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using System.Windows;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetAccount.xaml 的交互逻辑
/// </summary>
public partial class SetAccount
{
    public SetAccount()
    {
        InitializeComponent();

        DataContext = Global.Container.Resolve<SetViewModel>();

        Loaded += SetAccount_Loaded;
        Unloaded += SetAccount_Unloaded;
    }

    private void SetAccount_Unloaded(object sender, RoutedEventArgs e)
    {
        // Each null-conditional step means nothing is published, and nothing throws, when the
        // container or the event cannot be obtained.
        ContainerLocator.Container?
            .Resolve<IEventAggregator>()?
            .GetEvent<CloseUpdateOrVerifyAccountWindow>()?
            .Publish();
    }

    private void SetAccount_Loaded(object sender, RoutedEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_ACCOUNT_PAGE);
    }
}
