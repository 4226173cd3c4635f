/*
 * Short-lived dialog that shows the given message, closes itself two seconds after loading, and
 * brings its owner back to the front as it closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// SeccusePopupPage.xaml 的交互逻辑
    /// </summary>
    public partial class SeccusePopupPage : Control.DialogWindow
    {
        public SeccusePopupPage(string tipMessage)
        {
            InitializeComponent();
            this.Loaded += SeccusePopupPage_Loaded;
            Closing += (sender, e) =>
            {
                // When there is no Owner, the null check skips activation.
                Owner?.Activate();
            };
            TipMessage.Text = tipMessage;
        }

        private async void SeccusePopupPage_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(2000);
            SystemCommands.CloseWindow(this);
        }
    }
}
