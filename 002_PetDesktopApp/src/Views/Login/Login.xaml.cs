/*
 * Code-behind for the login window. The constructor gives the window its own Prism region manager
 * and passes that manager and the window to LoginViewModel. Hyperlink clicks open their target
 * outside the app. Minimizing the window posts an event through VolcDataRequestManager. The WeChat
 * and QQ buttons switch which third-party login panel is shown.
 */
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Login;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Wpf.Ui.Controls;

namespace PetDesktopApp.Views.Login;

/// <summary>
/// Login.xaml 的交互逻辑
/// </summary>
public partial class Login : FluentWindow
{
    public Login()
    {
        // The region manager is attached before InitializeComponent so that regions declared in
        // this window's XAML register with this window's manager.
        IRegionManager regionManager = new RegionManager().CreateRegionManager();
        RegionManager.SetRegionManager(this, regionManager);

        InitializeComponent();

        // The view model receives the same manager the regions use, so its navigation affects this
        // window's regions.
        DataContext = new LoginViewModel(regionManager, this);

        StateChanged += LoginWnd_StateChanged;
    }

    private void CheckBox_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // 打开用户协议的逻辑
        ProcessStartInfo startInfo = new(e.Uri.AbsoluteUri)
        {
            UseShellExecute = true
        };
        // UseShellExecute makes the OS open the URI with its registered handler.
        Process.Start(startInfo);
        e.Handled = true;
    }

    private void LoginWnd_StateChanged(object? sender, EventArgs e)
    {
        // Only the Minimized state posts the event; maximize and restore are ignored.
        if (WindowState == WindowState.Minimized)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_MINIMIZED_PAGE);
        }
    }

    private void WxLoginBtn_Click(object sender, RoutedEventArgs e)
    {
        // The WeChat and QQ panels are mutually exclusive, so each click shows one and collapses
        // the other.
        WXLoginPage.Visibility = Visibility.Visible;
        QQLoginPage.Visibility = Visibility.Collapsed;

        // InitializeLoginType runs again on every click, not just the first time.
        ThirdPartyLoginCodeFromWX.InitializeLoginType();

        ThirdPartLoginTitle.Text = Assets.LanguageSourse.Language.WeChatLogin;
    }

    private void QQLoginBtn_Click(object sender, RoutedEventArgs e)
    {
        WXLoginPage.Visibility = Visibility.Collapsed;
        QQLoginPage.Visibility = Visibility.Visible;

        ThirdPartyLoginCodeFromQQ.InitializeLoginType();

        ThirdPartLoginTitle.Text = Assets.LanguageSourse.Language.QQLogin;
    }
}
