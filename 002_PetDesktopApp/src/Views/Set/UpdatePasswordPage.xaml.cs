/*
 * DialogWindow subclass with no logic of its own; the constructor only builds the components
 * declared in its XAML.
 */
using PetDesktopApp.Control;
using PetDesktopApp.ViewModels.Set;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// UpdatePasswordPage.xaml 的交互逻辑
/// </summary>
public partial class UpdatePasswordPage : DialogWindow
{
    public UpdatePasswordPage()
    {
        InitializeComponent();
    }
}
