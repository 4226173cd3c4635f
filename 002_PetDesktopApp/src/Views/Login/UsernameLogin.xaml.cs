/*
 * Code-behind for the username login control. It opens hyperlinks in the default browser and hands
 * the PasswordBox to the LoginViewModel on load.
 */
using PetDesktopApp.Helper;
using PetDesktopApp.ViewModels.Login;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// UsernameLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UsernameLogin : UserControl
    {
        public UsernameLogin()
        {
            InitializeComponent();
        }

        private void CheckBox_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute = true lets the shell open the URL with its default handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops further navigation handling.
            e.Handled = true;
        }

        /// <summary>
        /// DataContext must be a LoginViewModel, otherwise this throws a NullReferenceException.
        /// </summary>
        private void PasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LoginViewModel).OnPasswordBoxLoadedCmd.Execute(sender as PasswordBox);
        }
    }
}
