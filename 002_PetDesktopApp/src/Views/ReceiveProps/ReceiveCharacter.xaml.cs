/*
 * A user control whose code-behind only calls InitializeComponent; all of its content and
 * behaviour are declared in markup.
 */
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetService.Http;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.ReceiveProps;

/// <summary>
/// ReceiveCharacter.xaml 的交互逻辑
/// </summary>
public partial class ReceiveCharacter : UserControl
{
    public ReceiveCharacter()
    {
        InitializeComponent();
    }
}
