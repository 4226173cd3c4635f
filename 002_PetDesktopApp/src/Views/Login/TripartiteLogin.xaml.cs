/*
 * Shows a dialog for verifying or binding a QQ or WeChat account. The constructor uses the type to
 * pick the visible page and the window size, and uses isset to pick the title layout and text. Two
 * events, the close-verify-account event and the QQ/WeChat verify event, each close the window and
 * log the type. The Closed handler unsubscribes both.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Login;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// TripartiteLogin.xaml 的交互逻辑
    /// </summary>
    public partial class TripartiteLogin : DialogWindow
    {
        /// <summary>
        /// Static, so every instance shares it and it holds the type given to the most recently
        /// constructed window.
        /// </summary>
        private static TripartitleLoginType Type
        {
            get;
            set;
        }

        public TripartiteLogin(TripartitleLoginType type, bool isset)
        {
            Type = type;
            InitializeComponent();

            // A type other than VerifyQQ or VerifyWX leaves both pages and the size as the XAML
            // sets them.
            if (type == TripartitleLoginType.VerifyQQ)
            {
                //验证QQ
                QQBindPage.Visibility = Visibility.Visible;
                WXBindPage.Visibility = Visibility.Collapsed;
                VerifyQQControl.InitializeLoginType();
                //设置窗口大小
                Width = 740;
                Height = 480;
            }
            else if (type == TripartitleLoginType.VerifyWX)
            {
                //验证微信
                QQBindPage.Visibility = Visibility.Collapsed;
                WXBindPage.Visibility = Visibility.Visible;
                VerifyWXControl.InitializeLoginType();

                Width = 440;
                Height = 308;
            }

            // When isset is true, FirstTitle is hidden and NextTitle spans both columns with the
            // longer source text. Otherwise NextTitle sits in column 1 beside FirstTitle with the
            // short bind text.
            if (isset)
            {
                FirstTitle.Visibility = Visibility.Collapsed;
                Grid.SetColumn(NextTitle, 0);
                Grid.SetColumnSpan(NextTitle,2);
                NextTitle.Text = type == TripartitleLoginType.VerifyQQ ? Assets.LanguageSourse.Language.BindQQSourceText : Assets.LanguageSourse.Language.BindWeChatSourceText;
            }
            else
            {
                FirstTitle.Visibility = Visibility.Visible;
                Grid.SetColumn(NextTitle, 1);
                Grid.SetColumnSpan(NextTitle, 1);
                NextTitle.Text = type == TripartitleLoginType.VerifyQQ ? Assets.LanguageSourse.Language.BindQQ : Assets.LanguageSourse.Language.BindWeChat;
            }

            // Hooking Closed means the subscriptions are removed however the window closes,
            // including through the two event handlers below.
            this.Closed += TripartiteLogin_Closed;

            //监听关闭验证账号窗口的事件
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(Canclecmd, ThreadOption.UIThread);
            //监听关闭绑定微信或者QQ窗口的事件
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<QQOrWXVerifyEvent>().Subscribe(Closecmd, ThreadOption.UIThread);

        }

        /// <summary>
        /// The payload is ignored: any published verify event closes the window.
        /// </summary>
        private void Closecmd(QQOrWXVerifyInfo? info)
        {
            Close();
            LogUtil.LogInfo("verify page cancel:" + Type.ToString(), true);
        }

        private void Canclecmd()
        {
            Close();
            LogUtil.LogInfo("verify page cancel:" + Type.ToString(), true);
        }

        private void TripartiteLogin_Closed(object? sender, EventArgs e)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(Canclecmd);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<QQOrWXVerifyEvent>().Unsubscribe(Closecmd);
        }
    }
}
