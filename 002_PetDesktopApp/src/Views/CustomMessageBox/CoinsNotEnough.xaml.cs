/*
 * A dialog shown when the user does not have enough coins, offering tasks, recharge or cancel.
 * Config.AREA decides its layout. For "cn", the task button is visible and the recharge button
 * says top-up. Everywhere else, the task button is collapsed and the recharge button is labelled
 * and acts as a go-to-task button. Each button sets Passively_Close before closing, so the Closed
 * handler posts Balance_Insufficient_Close only when the window is closed some other way.
 */
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.CustomMessageBox
{
    /// <summary>
    /// CoinsNotEnough.xaml 的交互逻辑
    /// </summary>
    public partial class CoinsNotEnough : DialogWindow
    {
        /// <summary>
        /// Every button handler sets this to true, so closes from those handlers skip the generic
        /// close event.
        /// </summary>
        bool Passively_Close = false;
        public CoinsNotEnough()
        {
            InitializeComponent();
            // Only the exact value "cn" selects the recharge layout. Any other area uses the
            // task-only layout.
            if (Config.AREA == "cn")
            {
                GetCoinsMethod.Text = Assets.LanguageSourse.Language.ComicCoinsCanBeObtainedByCompletingTasksOrRecharging;
                GoTaskBtn.Visibility = Visibility.Visible;
                GoRechargeBtn.Content = Assets.LanguageSourse.Language.GOTopup;
            }
            else
            {
                GetCoinsMethod.Text = Assets.LanguageSourse.Language.ComicCoinsCanBeObtainedByCompletingTasksOrRecharging_H;
                GoTaskBtn.Visibility = Visibility.Collapsed;
                // Outside "cn", the recharge button is the only visible way to reach tasks,
                // because GoTaskBtn is collapsed.
                GoRechargeBtn.Content = Assets.LanguageSourse.Language.GoTask;
            }

            this.Closed += CoinsNotEnough_Closed;

            VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Load);
        }

        private void CoinsNotEnough_Closed(object? sender, EventArgs e)
        {
            if (!Passively_Close)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Close);
            }
            
        }

        //去完成任务
        private void GoTaskBtn_Click(object sender, RoutedEventArgs e)
        {
            Passively_Close = true;
            // This opens the Set dialog on the "mainStory" page through the dispatcher, before
            // this window closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
            }));

            VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_To_Task);
            this.Close();
        }

        //去充值
        private void GoRechargeBtn_Click(object sender, RoutedEventArgs e)
        {
            Passively_Close = true;
            if (Helper.Config.AREA == "cn")
            {
                // The payment page is requested by publishing ShopOpenPaymentPage through the
                // Prism event aggregator resolved from the container, with "GetNewCharacterSkin"
                // as the payload.
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ShopOpenPaymentPage>().Publish("GetNewCharacterSkin");
                VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Recharge);

            }
            else
            {
                // Outside "cn", this repeats GoTaskBtn_Click, including its
                // Balance_Insufficient_To_Task event.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
                }));
                VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_To_Task);
            }
            // Both branches close the dialog after starting their follow-up page.
            this.Close();
        }

        //取消
        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel posts its own event and closes. The flag keeps the close event from also
            // being posted.
            Passively_Close = true;
            VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Cancel);
            this.Close();
        }
    }
}
