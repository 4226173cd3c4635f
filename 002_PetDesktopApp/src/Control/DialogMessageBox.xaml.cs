/*
 * Shows a modal message box and returns which of its two buttons was pressed, as a
 * MessageBoxResult. Show builds a DialogMessageBox on the application dispatcher, fills the text
 * and button labels from its arguments or from localized Language strings, and blocks in
 * ShowDialog. The click handlers record OK or Cancel in Result before closing. Show then reads
 * Result and, for yes/no styles, translates it.
 */
using PetDesktopApp.Assets.LanguageSourse;
using System.Windows;

namespace PetDesktopApp.Control
{
    /// <summary>
    /// DialogMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class DialogMessageBox : Wpf.Ui.Controls.FluentWindow
    {
        /// <summary>
        /// Runs through Dispatcher.Invoke, which waits for the delegate, so a worker thread can
        /// call this and still gets the result after the window closes.
        /// </summary>
        public static System.Windows.MessageBoxResult Show(string msg, string caption = "",
            MessageBoxButton button = MessageBoxButton.OK, double width = 350, bool isShowCloseBtn = true, string okContent = null, string cancelContent = null)
        {
            // Starts as None, the enum default, which is also what comes back if the window closes
            // without a button click, for example through the title bar close button.
            MessageBoxResult MBResult = new MessageBoxResult();
            App.Current.Dispatcher.Invoke(() =>
            {
                DialogMessageBox window = new DialogMessageBox();
                window.TitleBar.ShowClose = isShowCloseBtn;

                // WPF makes the first window created the MainWindow when none is set, so this
                // check stops a dialog shown before any other window from being made its own
                // owner.
                if (window != App.Current.MainWindow)
                    window.Owner = App.Current.MainWindow;
                window.Width = width;

                // An empty caption only sets the window Title to the localized prompt text; the
                // visible TitleText keeps whatever the XAML gives it.
                if (string.IsNullOrEmpty(caption)) caption = Assets.LanguageSourse.Language.Prompt_information;
                else
                {
                    window.TitleText.Text = caption;
                }
                window.Title = caption;
                window.txtMsg.Text = msg;
                // The dialog has only two buttons. Each style sets their labels, and non-empty
                // okContent or cancelContent replace the localized defaults. In OK mode the cancel
                // button is collapsed, so only OK or None can come back.
                switch (button)
                {
                    case MessageBoxButton.OK:
                        window.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.are_you_sure : okContent;
                        window.btnConfirm.Visibility = Visibility.Visible;
                        window.btnCancel.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButton.OKCancel:
                        window.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.are_you_sure : okContent;
                        window.btnConfirm.Visibility = Visibility.Visible;
                        window.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.cancel : cancelContent;
                        window.btnCancel.Visibility = Visibility.Visible;
                        break;
                    // YesNoCancel shows the same two buttons as YesNo, so it can yield Yes, No or
                    // None, but never Cancel.
                    case MessageBoxButton.YesNoCancel:
                        window.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.Yes : okContent;
                        window.btnConfirm.Visibility = Visibility.Visible;
                        window.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.No : cancelContent;
                        window.btnCancel.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxButton.YesNo:
                        window.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.Yes : okContent;
                        window.btnConfirm.Visibility = Visibility.Visible;
                        window.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.No : cancelContent;
                        window.btnCancel.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
                window.ShowDialog();
                MBResult = window.Result;
                // Maps OK to Yes and Cancel to No; None passes through unchanged.
                if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
                    MBResult = MBResult == MessageBoxResult.OK ? MessageBoxResult.Yes : MBResult == MessageBoxResult.Cancel ? MessageBoxResult.No : MBResult;
            });
            return MBResult;
        }

        /// <summary>
        /// Set only by the two click handlers; stays None if neither ran.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public DialogMessageBox()
        {
            InitializeComponent();
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            // Marks the routed Click as handled, so it does not bubble on to ancestor elements.
            e.Handled = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            e.Handled = true;
            this.Close();
        }
    }
}
