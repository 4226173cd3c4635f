/*
 * A dialog window whose code does nothing beyond loading its XAML layout through
 * InitializeComponent.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// JpRegister.xaml 的交互逻辑
    /// </summary>
    public partial class JpRegister : DialogWindow


    {
        public JpRegister( )
        {
   
            InitializeComponent();
            
        }

  
    }
}
