/*
 * A popup that shows the text passed to its constructor and closes itself about two seconds after
 * it finishes loading.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// GreenPopup.xaml 的交互逻辑
    /// </summary>
    public partial class GreenPopup : DialogWindow


    {
        public GreenPopup(string greenpopuptext )
        {
            InitializeComponent();
            this.Loaded += GreenPopup_Loaded;
            GreenPopupText.Text = greenpopuptext;
        }

        private void GreenPopup_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Run(async () =>
            {
                await Task.Delay(2000); 
                // The delay runs on a thread-pool thread, so Close has to be sent back to the UI
                // thread through the Dispatcher.
                Dispatcher.Invoke(new Action(() => 
                {
                    Close();
                }));
            });
        }
    }
}
