/*
 * Code-behind for the phone login user control. Apart from loading its XAML, it handles hyperlink
 * clicks by opening the link's absolute URI outside the app.
 */
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// PhoneLogin.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneLogin : UserControl
    {
        public PhoneLogin()
        {
            InitializeComponent();
        }

        private void CheckBox_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // 打开用户协议的逻辑
            ProcessStartInfo startInfo = new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true // 这确保URL在默认浏览器中打开
            };
            // Any exception from Process.Start is not caught here and leaves the handler, for
            // example when no application is registered for the URI.
            Process.Start(startInfo);
            e.Handled = true; // 设置为true以防止事件在父级中继续传播
        }
    }
}
