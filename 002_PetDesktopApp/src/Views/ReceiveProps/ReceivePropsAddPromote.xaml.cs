/*
 * A user control whose code-behind does nothing but InitializeComponent, leaving everything else
 * to its markup.
 */
using PetDesktopApp.Helper.Log;
using PetService.Http;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.ReceiveProps;

/// <summary>
/// ReceivePropsAddPromote.xaml 的交互逻辑
/// </summary>
public partial class ReceivePropsAddPromote : UserControl
{
    public ReceivePropsAddPromote()
    {
        InitializeComponent();
    }
}
