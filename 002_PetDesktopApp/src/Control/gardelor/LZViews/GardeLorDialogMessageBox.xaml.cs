/*
 * Shows a modal message dialog and reports which of its two buttons was pressed. The static Show
 * method may first publish a show-type string through the Prism event aggregator. It then builds a
 * new window on the UI thread, fills in the caption, title and content, and styles and labels the
 * two buttons for the requested button set. It blocks in ShowDialog until the window closes. Each
 * click handler stores OK or Cancel in Result and closes the window, and Show returns Result once
 * ShowDialog has returned.
 */
using PetDesktopApp.Assets.LanguageSourse;
using System;
using System.Windows;
using System.Windows.Controls;
using Unity;
using PetDesktopApp.Helper;
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Helper.EventBus;

namespace PetDesktopApp.Control.gardelor.LZViews
{
    /// <summary>
    /// GardeLorDialogMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class GardeLorDialogMessageBox : PetDesktopApp.Control.DialogWindow
    {
        /// <summary>
        /// 点击的按钮时的返回值
        /// </summary>
        public MessageBoxResult Result { get; private set; }
        public GardeLorDialogMessageBox()
        {
            InitializeComponent();  
        }

        #region 静态方法调用
        /// <summary>
        /// Blocks the caller until the dialog closes. The buttons only ever yield OK or Cancel,
        /// even for YesNo, so callers of a YesNo dialog must test for OK rather than Yes. A window
        /// closed any other way yields None.
        /// </summary>
        public static MessageBoxResult Show(string caption ="", string title = "", string content = "", MessageBoxButton button = MessageBoxButton.OK, double width = 400, bool isShowCloseBtn = true,string okContent = null, string cancelContent = null,string ShowType ="",bool mainBtnAtLeft = true)
        {
            /// 通知自定义弹窗的窗口被打开
            if (!string.IsNullOrEmpty(ShowType))
            {
                // Published before the window exists, so subscribers are told before the dialog
                // appears; a null or empty ShowType skips it.
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LZDialogMessageShowEvent>().Publish(ShowType);
            }
            var res = MessageBoxResult.None;
            // Invoke runs synchronously, so when Show is called off the UI thread it still waits
            // for the modal dialog, and res is set before it is returned.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var win = new GardeLorDialogMessageBox();
                win.LZTipCloseBtn.Visibility = isShowCloseBtn ? Visibility.Visible : Visibility.Collapsed;
                // Keeps the window from being made its own owner, which WPF rejects, in case this
                // new window was taken as the application's main window.
                if (win != Application.Current.MainWindow)
                {
                    win.Owner = Application.Current.MainWindow;
                }
                win.Width = width;
                if (string.IsNullOrEmpty(caption))
                {
                    // An empty caption falls back to the localized default, and the same text is
                    // also used as the window title.
                    caption = Assets.LanguageSourse.Language.LZDialogMessageTitle;
                }
                win.LZTipCaption.Text = caption;
                win.Title = caption;
                if (String.IsNullOrEmpty(title))
                {
                    win.LZTipTitle.Visibility = Visibility.Collapsed; 
                }
                else
                {
                    win.LZTipTitle.Text = title;
                }
                if (String.IsNullOrEmpty(content))
                {
                    win.LZTipContent.Visibility = Visibility.Collapsed;
                }
                else
                {
                    win.LZTipContent.Text = content; 
                }

                /// 设置按钮左右样式
                if (mainBtnAtLeft)
                {
                    // Both styles are looked up from the main window's resources, so FindResource
                    // throws if either key is missing there. When mainBtnAtLeft is false the two
                    // styles are swapped, but btnConfirm still returns OK.
                    win.btnConfirm.Style = (Application.Current.MainWindow).FindResource("GardeLorSureBtnStyle") as Style;
                    win.btnCancel.Style = (Application.Current.MainWindow).FindResource("GardeLorCancleBtnStyle") as Style;
                }
                else
                {
                    win.btnConfirm.Style = (Application.Current.MainWindow).FindResource("GardeLorCancleBtnStyle") as Style;
                    win.btnCancel.Style = (Application.Current.MainWindow).FindResource("GardeLorSureBtnStyle") as Style;
                }


                // YesNoCancel shows the same two buttons as YesNo, with no third choice. Any other
                // value leaves the button text and visibility as defined in the XAML.
                switch (button)
                {
                    case MessageBoxButton.OK:
                        win.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.are_you_sure : okContent;
                        win.btnConfirm.Visibility = Visibility.Visible;
                        win.btnCancel.Visibility = Visibility.Collapsed;

                        break;
                    case MessageBoxButton.OKCancel:
                        win.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.are_you_sure : okContent;
                        win.btnConfirm.Visibility = Visibility.Visible;
                        win.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.cancel : cancelContent;
                        win.btnCancel.Visibility = Visibility.Visible;

                        break;
                    case MessageBoxButton.YesNo:
                        win.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.Yes : okContent;
                        win.btnConfirm.Visibility = Visibility.Visible;
                        win.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.No : cancelContent;
                        win.btnCancel.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxButton.YesNoCancel:
                        win.btnConfirm.Content = string.IsNullOrEmpty(okContent) ? Assets.LanguageSourse.Language.Yes : okContent;
                        win.btnConfirm.Visibility = Visibility.Visible;
                        win.btnCancel.Content = string.IsNullOrEmpty(cancelContent) ? Assets.LanguageSourse.Language.No : cancelContent;
                        win.btnCancel.Visibility = Visibility.Visible;
                        break;   
                    default:
                        break;
                }

                win.ShowDialog();
                // Result keeps its default of None unless a click handler set it, for example when
                // the window is closed from the title bar.
                res = win.Result;
            }));
            return res;
        }
        #endregion

        #region 按钮事件
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            // Marks the click as handled so it does not keep routing up to parent elements after
            // the dialog starts closing.
            e.Handled = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            e.Handled = true;
            this.Close();
        }
        #endregion
    }
}
