/*
 * DialogWindow subclass whose code-behind only loads its XAML layout.
 */
using PetDesktopApp.Control;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// UpdateAccountPage.xaml 的交互逻辑
/// </summary>
public partial class UpdateAccountPage : DialogWindow
{
    public UpdateAccountPage()
    {
        InitializeComponent();
    }
}
