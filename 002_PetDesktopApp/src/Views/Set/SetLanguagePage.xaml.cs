/*
 * Code-behind for the language settings page, which binds to a SetViewModel resolved from
 * Global.Container and posts SETTING_LANGUAGE_PAGE through VolcDataRequestManager each time the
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
/// SetLanguagePage.xaml 的交互逻辑
/// </summary>
public partial class SetLanguagePage : Page
{
    public SetLanguagePage()
    {
        InitializeComponent();
        DataContext = Global.Container.Resolve<SetViewModel>();

        Loaded += SetLanguagePage_Loaded;
    }
    private void SetLanguagePage_Loaded(object sender, RoutedEventArgs e)
    {
      VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_LANGUAGE_PAGE);

    }
}
