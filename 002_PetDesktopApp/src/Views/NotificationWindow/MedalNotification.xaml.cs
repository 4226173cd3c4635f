/*
 * Shows a small bottom-right card for a medal or activity message described by a MedalMsgInfo, and
 * reports how the user dismissed it. OnLoaded fills the card from the message and sizes it to the
 * primary screen. It then hands off to the base class, which slides the card in and arms the
 * auto-close timer. The close button and the action button each set a flag, and the Closed handler
 * reads both flags. The Closed handler reports only when the action button was not used, so a
 * button click and a later dismissal are not both reported.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Views.Set;
using System;
using System.Collections.Generic;
using System.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.NotificationWindow
{
    /// <summary>
    /// 勋章消息通知类（现已作为右下角小卡片使用）
    /// </summary>
    public partial class MedalNotification : NotificationWindowBase, INotificationPresenter
    {
        /// <summary>
        /// Set before the base close animation starts, so by the time Closed fires it tells a
        /// close-button dismissal apart from any other close, such as the auto-close timer.
        /// </summary>
        bool isClosedButtonClick; //是否点击了关闭按钮
        /// <summary>
        /// Set only by the action button; when true the Closed handler skips its report because
        /// ViewNow_Click already sent one.
        /// </summary>
        bool isClickButton; //是否点击了任意按钮

        public MedalMsgInfo medalMsgInfo { get; set; }

        public MedalNotification(MedalMsgInfo medalmsginfo)
        {
            InitializeComponent();
            medalMsgInfo = medalmsginfo;
            // This subscription sends the dismissal report; the Loaded wiring is set up in the
            // base constructor.
            this.Closed += MedalNotification_Closed;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A TypeId of 0 shows the medal watermark; any other value hides it.
                MedalWatermark.Visibility = medalMsgInfo.TypeId == 0 ? Visibility.Visible : Visibility.Collapsed;

                //根据屏幕分辨率设置宽高
                var screenWidth = SystemParameters.PrimaryScreenWidth;
                // At 1440 or less (for example 1366) the card is 279x68, while a 1920 screen takes
                // the other branch and gets 368x88. These sizes must be set before base.OnLoaded,
                // which positions and animates the card from ActualWidth and ActualHeight.
                if (screenWidth <= 1440) //小屏
                {
                    Width = 279;
                    Height = 68;
                }
                else if (screenWidth > 1440) //大屏
                {
                    Width = 368;
                    Height = 88;
                }

                // A null MsgIcon falls back to the packaged reveal image;
                // UriKind.RelativeOrAbsolute accepts both that relative path and an absolute icon
                // URI.
                AvatarImg.Source = new BitmapImage(new Uri(medalMsgInfo.MsgIcon ?? "/Assets/Images/Static/NotificationReveal.png", UriKind.RelativeOrAbsolute));
                MsgContent.Text = medalMsgInfo.MsgContent;
                MsgTitle.Text = medalMsgInfo.MsgTitle;
                // MsgType 1 labels the button Receive; every other type gets the check-it-out
                // label.
                if (medalMsgInfo.MsgType == 1)
                {
                    ReceiveButton.Content = Assets.LanguageSourse.Language.Receive;
                }
                else
                {
                    ReceiveButton.Content = Assets.LanguageSourse.Language.CheckItOutNow;
                }
                if (sender is MedalNotification medalNotification)
                {
                    // UpdateLayout forces a layout pass so ActualWidth and ActualHeight already
                    // reflect the new size when base.OnLoaded reads them.
                    medalNotification.UpdateLayout();
                    SystemSounds.Asterisk.Play();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; base.OnLoaded still runs below, so the card slides in
                // and auto-closes even with incomplete content.
                LogUtil.LogError("Task Notification Error:" + ex.ToString());
            }
            base.OnLoaded(sender, e);
        }

        protected override void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            isClosedButtonClick = true;
            base.OnCloseButtonClick(sender, e);
        }

        void ViewNow_Click(object sender, RoutedEventArgs e)
        {
            isClickButton = true;
            // The Closed handler uses the same event name and fields, with click_type telling the
            // paths apart.
            var reportData = new Dictionary<string, object>
            {
                { "click_type", "点击按钮" },
                { "button_type", medalMsgInfo.MsgType == 1 ? "领取" : "立即查看" }
            };

            // MsgType 0 is a completed medal and reports medal_id; any other type takes the
            // activity branch and reports the id as operation_message_id.
            if (medalMsgInfo.MsgType == 0)
            {
                reportData.Add("from_page", "勋章完成");
                reportData.Add("medal_id", medalMsgInfo.TypeId);
                // One product channel opens pages through BlankSetFrame; the others use the
                // settings dialog or the Set page.
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    BlankSetFrame.OpenMedalPage();
                }
                else
                {
                    ModalDialogManager.ShowDialog(DialogType.Set, "Archive");
                }
            }
            else
            {
                reportData.Add("from_page", "活动弹窗");
                reportData.Add("operation_message_id", medalMsgInfo.TypeId);
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    BlankSetFrame.OpenActivityPage(new CommonStringAndInt { from = "MedalNotification", value = medalMsgInfo.TypeId });
                }
                else
                {
                    Set.Set.OpenActivityPage(new CommonStringAndInt { from = "MedalNotification", value = medalMsgInfo.TypeId });
                }
            }

            DataReporter.TrackEvent("ClaimButtonClick", reportData);
            // AnimationClose runs once per window, so a click after the timer has already started
            // closing the card does not restart the animation.
            base.AnimationClose();
        }

        private void MedalNotification_Closed(object sender, EventArgs e)
        {
            // Runs after the slide-out finishes; the fields mirror ViewNow_Click so both paths can
            // be compared in one event.
            if (!isClickButton)
            {
                var reportData = new Dictionary<string, object>
                {
                    { "click_type", isClosedButtonClick ? "点击关闭按钮" : "无点击事件" },
                    { "button_type", medalMsgInfo.MsgType == 1 ? "领取" : "立即查看" }
                };
                if (medalMsgInfo.MsgType == 0)
                {
                    reportData.Add("from_page", "勋章完成");
                    reportData.Add("medal_id", medalMsgInfo.TypeId);
                }
                else
                {
                    reportData.Add("from_page", "活动弹窗");
                    reportData.Add("operation_message_id", medalMsgInfo.TypeId);
                }

                DataReporter.TrackEvent("ClaimButtonClick", reportData);
            }
        }
    }
}
