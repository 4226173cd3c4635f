/*
 * Reacts to pay-success messages for the limited-package dialog, listening from Loaded until
 * Closing. When a message arrives and the activity was opened from the activity window, the dialog
 * hides itself and opens the full-screen notification, passing Show as the callback.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.ViewModels.ReceiveProps;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// LimitedPackageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LimitedPackageWindow : DialogWindow
    {
        public LimitedPackageWindow()
        {
            InitializeComponent();
            Loaded += LimitedPackageWindow_Loaded;
            Closing += LimitedPackageWindow_Closing;
        }

        private void LimitedPackageWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?
              .GetEvent<ActivityPaySucceed>()?
              .Unsubscribe(OpenPaySucceed);
        }

        private void LimitedPackageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing in Loaded rather than in the constructor ties the subscription to the
            // shown window; the Closing handler removes it again.
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?
              .GetEvent<ActivityPaySucceed>()?
              .Subscribe(OpenPaySucceed,Prism.Events.ThreadOption.UIThread);
        }

        private void OpenPaySucceed(PaySucceedInfo paySucceedInfo)
        {
            // This mirrors ColdStartWindow's check but uses the ActivityWindow value, so only one
            // of the two windows reacts to the same message.
            if (Global.OpenActivityAddress == Global.OpenActivityAddressType.ActivityWindow)
            {
                this.Hide();

                var viewModel = new ReceiveAllPropsNotificationViewModel()
                {
                    CloseCallback = Show
                };
                ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, viewModel);
                viewModel.ParseGoodsInfoAndShowNotification(paySucceedInfo.ItemInfo, paySucceedInfo.HaveOutstationGoods.GetValueOrDefault());
            }
        }
    }
}
