/*
 * A dialog window whose code-behind does nothing beyond InitializeComponent; everything else is
 * declared in its markup.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetService.Http;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// VerifyPasswordPage.xaml 的交互逻辑
/// </summary>
public partial class VerifyPasswordPage : DialogWindow
{
    public VerifyPasswordPage()
    {
        InitializeComponent();
    }
}
