/*
 * A dialog whose button closes the window that hosts it, and whose hyperlinks open their target
 * address in the system's default handler.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// CaptchaPage.xaml 的交互逻辑
    /// </summary>
    public partial class CaptchaPage : DialogWindow


    {
        public CaptchaPage()
        {
            InitializeComponent();         
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns the window that contains this element, or null when it is
            // not attached to one, so the result is checked before Close is called.
            var successNotification = Window.GetWindow(this);
            if (successNotification != null)
            {
                successNotification.Close();
            }
        }

        private void CheckBox_RequestNavigate(Object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
