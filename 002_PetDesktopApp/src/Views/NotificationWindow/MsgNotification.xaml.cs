/*
 * Shows a proactive chat message from the current character as a bottom-right card, optionally
 * with a notification sound, and reports how the user dealt with it. OnLoaded fills the avatar,
 * name and text from Global and the app config. It then passes control to the base class for the
 * slide-in and an 8-second auto-close. Clicking the card body or a link in the message marks the
 * card as handled and reports at once. Otherwise the Closed handler reports either a close-button
 * dismissal or no interaction.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.Set;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.NotificationWindow
{
    /// <summary>
    /// 主动消息通知类
    /// </summary>
    public partial class MsgNotification : NotificationWindowBase, INotificationPresenter
    {
        /// <summary>
        /// Raw message text; shown in the card only when the config allows detail, but always sent
        /// in the reports.
        /// </summary>
        private string msg;
        bool isClosedButtonClick; //是否点击了关闭按钮
        bool isClickButton; //是否点击了任意按钮

        public MsgNotification(string msg)
        {
            // Overrides the base default of 5 seconds, which the base constructor has already set.
            // It must be set before Loaded because the base OnLoaded starts the timer with this
            // value.
            AutoCloseDelay = TimeSpan.FromSeconds(8);
            InitializeComponent();
            this.msg = msg;
            this.Closed += MsgNotification_Closed;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var url = Global.CurrentCharaterAvatarPhoto;
                // With no avatar URL the image source is left unset here.
                if (!string.IsNullOrEmpty(url))
                {
                    AvatarImg.Source = new BitmapImage(new Uri(url));
                }
                CharacterNameTb.Text = Global.CurrentCharaterName;

                var config = Global.Container.Resolve<IConfigReaderProvider>().GetConfig();
                // With IsShowNotificationDetail off, a generic new-message text replaces the
                // message, so its content stays off screen.
                MsgTb.SetRichText(config.IsShowNotificationDetail ? msg : Assets.LanguageSourse.Language.you_recevice_a_new_message);

                //播放消息通知声音
                if (config.IsPlayNotificationSound)
                {
                    // Sound is skipped while AudioManager is recording or when device -1 is not a
                    // valid render device; the same -1 is passed to Play, so the check covers the
                    // device that will play.
                    if (!AudioManager.IsRecording() && AudioManager.IsDeviceNumberValid(-1, NAudio.CoreAudioApi.DataFlow.Render))
                    {
                        string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets\\Audio\\notify\\notify.mp3");
                        // The file is opened here and handed over as an already completed
                        // Task<Stream>; a missing file throws and lands in the catch.
                        var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read);
                        AudioManager.Play(new Helper.Audio.AudioInfo
                        {
                            Key = _filePath,
                            AudioStream = Task.FromResult<Stream>(stream),
                            AudioText = "",
                            Emotion = Emotion.neutral,
                        }, -1, null, new CancellationTokenSource().Token);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "主动消息通知初始化失败");

                // Besides the local log, a setup failure is posted as a NOTIFICATION_SHOW event
                // with status fail and the exception text.
                VolcDataRequestManager.Instance.Post(VolcEvents.NOTIFICATION_SHOW, new JObject
                {
                    { "type","ProactiveMsg"},
                    { "status","fail"},
                    { "error",ex.ToString()}
                });
            }
            // This call sits outside the try, so the card still shows even when setup failed.
            base.OnLoaded(sender, e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Set before base.OnMouseDown starts the close, so the Closed handler will not send a
            // second report.
            isClickButton = true;
            DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> {
                { "from_page","主动文字对话通知" },
                { "click_type", "点击空白区域" },
                { "message_description", msg }
            });

            base.OnMouseDown(e);
            // base.OnMouseDown has already begun closing the card, so the chosen page opens while
            // the card slides out. One product channel opens the chat page and returns; the others
            // open the Set dialog with "dialogue".
            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                BlankSetFrame.OpenChatPage();
                return;
            }
            ModalDialogManager.ShowDialog(DialogType.Set, "dialogue");
        }

        /// <summary>
        /// 超链接点击查看
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            isClickButton = true;
            DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> {
                { "from_page","主动文字对话通知" },
                { "click_type","点击链接" },
                { "message_description", msg },
                { "link", e.Uri.AbsoluteUri }
            });

            // Marking the event handled stops it from routing further once HyperlinkHelper has
            // opened the link.
            HyperlinkHelper.OpenLink(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        protected override void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Read by the Closed handler to label the report as a close-button dismissal rather
            // than no interaction.
            isClosedButtonClick = true;
            base.OnCloseButtonClick(sender, e);
        }

        private void MsgNotification_Closed(object sender, EventArgs e)
        {
            // Reports only when neither the body nor a link was clicked.
            if (!isClickButton)
            {
                DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> {
                { "from_page", "主动文字对话通知"},
                { "click_type", isClosedButtonClick ? "点击关闭按钮" : "无点击事件" },
                { "message_description",  msg}
            });
            }
        }
    }
}
