using PetDesktopApp.Common.Data.Db;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Toast;
using PetDesktopApp.Helper.Utilty;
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
