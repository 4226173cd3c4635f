/*
 * Keeps a cold-start activity dialog open until an event-bus message asks it to close, and hands
 * pay-success messages to a full-screen notification. The constructor subscribes to five events on
 * the UI thread. Four of them, including CloseColdStart published by the pay-success window, route
 * to CloseEvent, and ActivityPaySucceed routes to OpenPaySucceed. The Closed handler reports the
 * close and removes all five subscriptions, so a closed window no longer reacts to these messages.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.ReceiveProps;
using System;

namespace PetDesktopApp.Views.Activity
{
    public partial class ColdStartWindow : DialogWindow
    {
        public ColdStartWindow()
        {
            InitializeComponent();
            Closed += ColdStartWindow_Closed;

            Prism.Ioc.ContainerLocator.Container
              ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?
              .Subscribe(OpenPaySucceed, Prism.Events.ThreadOption.UIThread);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenBackpackToClose>()?
                .Subscribe(CloseEvent, Prism.Events.ThreadOption.UIThread);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ClosePaySucceedWindow>()?
                .Subscribe(CloseEvent, Prism.Events.ThreadOption.UIThread);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<CloseColdStart>()?
                .Subscribe(CloseEvent, Prism.Events.ThreadOption.UIThread);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenPassToClose>()?
                .Subscribe(CloseEvent, Prism.Events.ThreadOption.UIThread);

        }

        private void ColdStartWindow_Closed(object sender, EventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.COLDSTART_CLOSE);

            // Each Unsubscribe here pairs with a Subscribe in the constructor; an event added
            // there without a matching removal here stays subscribed after the window closes.
            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?
                .Unsubscribe(OpenPaySucceed);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenBackpackToClose>()?
                .Unsubscribe(CloseEvent);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ClosePaySucceedWindow>()?
                .Unsubscribe(CloseEvent);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<CloseColdStart>()?
                .Unsubscribe(CloseEvent);

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenPassToClose>()?
                .Unsubscribe(CloseEvent);
        }

        private void CloseEvent()
        {
            Close();
        }

        private void OpenPaySucceed(PaySucceedInfo paySucceedInfo)
        {
            // Both this window and LimitedPackageWindow listen to ActivityPaySucceed; the shared
            // Global.OpenActivityAddress flag decides which one responds, and this one responds
            // only when the activity was opened from cold start.
            if (Global.OpenActivityAddress == Global.OpenActivityAddressType.ColdStart)
            {
                this.Hide();

                // The window is hidden rather than closed, so its subscriptions stay in place;
                // Show is handed over as CloseCallback for the notification to call, so the hidden
                // window can reappear.
                var viewModel = new ReceiveAllPropsNotificationViewModel()
                {
                    CloseCallback = Show
                };
                ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, viewModel);
                // A null HaveOutstationGoods becomes false through GetValueOrDefault.
                viewModel.ParseGoodsInfoAndShowNotification(paySucceedInfo.ItemInfo, paySucceedInfo.HaveOutstationGoods.GetValueOrDefault());
            }
        }
    }
}
