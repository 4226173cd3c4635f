/*
 * A login window with its own Prism region manager, driven by a LoginViewModel that receives both
 * that manager and the window; hyperlinks open in the shell.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// JpLogin.xaml 的交互逻辑
    /// </summary>
    public partial class JpLogin : Wpf.Ui.Controls.FluentWindow
    {
        public JpLogin()
        {
            // A separate region manager is created and attached to this window before the XAML
            // loads, so regions declared inside the window are looked up in it.
            var regionManager = new RegionManager().CreateRegionManager();
            RegionManager.SetRegionManager(this, regionManager);

            InitializeComponent();
            DataContext = new LoginViewModel(regionManager, this);
           
        }
        private void CheckBox_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
