/*
 * Code-behind for the error dialog; it only loads the XAML-defined content.
 */
using System.Windows;

namespace PetDesktopApp.Views
{
    public partial class RpcErrorWindow : Window
    {
        public RpcErrorWindow()
        {
            InitializeComponent();
        }
    }
}
