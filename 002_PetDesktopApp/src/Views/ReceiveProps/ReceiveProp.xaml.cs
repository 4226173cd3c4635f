/*
 * A user control with no code-behind logic beyond InitializeComponent; its content is declared in
 * markup.
 */
using PetDesktopApp.Helper.Log;
using PetService.Http;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.ReceiveProps;

/// <summary>
/// ReceiveProp.xaml 的交互逻辑
/// </summary>
public partial class ReceiveProp : UserControl
{
    public ReceiveProp()
    {
        InitializeComponent();
    }
}
