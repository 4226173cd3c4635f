/*
 * User control that only loads its markup layout; it has no code-behind logic of its own.
 */
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// ServicePage.xaml 的交互逻辑
    /// </summary>
    public partial class ServicePage : UserControl
    {
        public ServicePage()
        {
            InitializeComponent();
        }
    }
}
