/*
 * Shows a user guide picture chosen by product channel. The window closes itself on logout and
 * exposes CloseTaskSource, which completes once the window has closed, so callers can await its
 * dismissal.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.Guide
{
    /// <summary>
    /// UserGuide.xaml 的交互逻辑
    /// </summary>
    public partial class UserGuide : DialogWindow
    {
        public TaskCompletionSource CloseTaskSource { get; private set; }

        public UserGuide()
        {
            InitializeComponent();

            // Created before anything can close the window, so OnClosed always has a source to
            // complete.
            CloseTaskSource = new TaskCompletionSource();

            // Logging out closes the guide, and that close completes CloseTaskSource through
            // OnClosed.
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Subscribe(s =>
            {
                Close();
            }, ThreadOption.UIThread);

            //background image choose language
            if (Config.ProductType == Config.ProductChannel.tx_mascot)
            {
                // The localized resource string holds the image path; RelativeOrAbsolute accepts
                // either form.
                GuideImg.Source = new BitmapImage(new Uri(Assets.LanguageSourse.Language.Guide_Picture_Txj, UriKind.RelativeOrAbsolute));
            }
            else
            {
                GuideImg.Source = new BitmapImage(new Uri(Assets.LanguageSourse.Language.Guide_Picture, UriKind.RelativeOrAbsolute));
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // SetResult throws if the task is already complete; it is only called from OnClosed.
            CloseTaskSource.SetResult();
        }
    }
}
