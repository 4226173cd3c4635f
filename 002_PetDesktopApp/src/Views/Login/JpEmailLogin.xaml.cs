/*
 * A login control whose hyperlinks open their address through the shell; the navigation is marked
 * handled, so the control itself does not try to follow the link.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Login
{
    public partial class JpEmailLogin : UserControl
    {
        public JpEmailLogin()
        {
            InitializeComponent();
    
        }
        private void CheckBox_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
