/*
 * A dialog window whose only code-behind step forwards the password box's Loaded event to the
 * VerifyAccountViewModel held in its DataContext.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using static PetDesktopApp.Helper.WebViewInterop;
using PetDesktopApp.ViewModels;
using PetDesktopApp.ViewModels.Set;
using PetService.Http;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// VerifyAccountPage.xaml 的交互逻辑
/// </summary>
public partial class VerifyAccountPage : DialogWindow
{
    public VerifyAccountPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The PasswordBox control itself is handed to OnVerifyPasswordBoxLoadedCmd, and DataContext
    /// must already be a VerifyAccountViewModel when the box loads.
    /// </summary>
    private void OnVerifyPasswordBoxLoaded(object sender, RoutedEventArgs e)
    {
        (DataContext as VerifyAccountViewModel).OnVerifyPasswordBoxLoadedCmd.Execute(sender as System.Windows.Controls.PasswordBox);
    }
}
