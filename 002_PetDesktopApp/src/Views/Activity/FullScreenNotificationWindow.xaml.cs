/*
 * A plain window whose constructor only loads its XAML; it adds no behaviour of its own in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// FullScreenNotificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreenNotificationWindow : Window
    {
        public FullScreenNotificationWindow()
        {
            InitializeComponent();
        }
    }
}
