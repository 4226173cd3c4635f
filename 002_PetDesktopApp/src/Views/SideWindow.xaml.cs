/*
 * Code-behind for the side window; it only loads the window's XAML-defined content.
 */
using System.Windows;

namespace PetDesktopApp.Views
{
    public partial class SideWindow : Window
    {
        public SideWindow()
        {
            InitializeComponent();
        }
    }
}
