/*
 * A window about microphone privacy: its confirm button closes it, while both the settings button
 * and the inline link open the Windows microphone privacy settings page.
 */
using Microsoft.Extensions.Logging;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.MicrophonePrivacy
{
    public partial class MicrophonePrivacyTip : Wpf.Ui.Controls.FluentWindow
    {
        public MicrophonePrivacyTip()
        {
            InitializeComponent();
        }
        private void BtnConfirmClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void GotoSystemPrivacySet(object sender, RoutedEventArgs e)
        {
            // The ms-settings URI scheme is resolved by the Windows shell, so UseShellExecute must
            // be true; its default on .NET Core is false.
            Process.Start(new ProcessStartInfo("ms-settings:privacy-microphone") { UseShellExecute = true });
        }

        private void TextBlock_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo("ms-settings:privacy-microphone") { UseShellExecute = true });
        }

    }
}
