/*
 * Contact page that uses the container-resolved settings view model as its data context, posts a
 * page-view event when it loads, and opens clicked hyperlinks outside the app.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;
using Prism.Ioc;
using System;
using System.Net.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// ContectUsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContectUsPage : Page
    {
        public ContectUsPage()
        {
            InitializeComponent();
            DataContext = Global.Container.Resolve<ViewModels.Set.SetViewModel>();
            Loaded += ContectUsPage_Loaded;
        }

        private async void ContectUsPage_Loaded(object sender, RoutedEventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.FAQ_CONTECTUS_PAGE);
        }

        private void Text_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the URL to the system's default handler rather than running it
            // as a program; setting Handled stops the page's own navigation.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
