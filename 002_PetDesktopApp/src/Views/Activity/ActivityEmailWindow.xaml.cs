/*
 * Hosts an activity-mail web page in an embedded web view and turns messages from the shared Prism
 * event aggregator into window actions. The constructor builds the page address, subscribes
 * handlers to eleven events, hooks the close handlers and starts a usage report. Most navigation
 * events simply close the window. Payment and promotion events open modal dialogs parented to this
 * window, and the payment handlers first record in global state that the activity flow started
 * here. On close the web view is disposed, all eleven subscriptions are removed and listeners are
 * told to refresh mail status.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using System.ComponentModel;
using Wpf.Ui.Controls;
using System.Windows;
using System.IO.Packaging;
using static System.Web.HttpUtility;
using static PetService.Http.Login.User;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.Helper.Volc.data;
using System;
using PetService.Http.Setting;
using Prism.Ioc;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// ActivityEmailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityEmailWindow : FluentWindow
    {
        /// <summary>
        /// A mailid of "-1" means no particular mail, so only the configured base address is
        /// loaded. Any other value adds mailid and from as query parameters: mailid "12" with from
        /// "home" gives "&lt;base&gt;?mailid=12&amp;from=home". Both values are interpolated as
        /// they are, without URL encoding.
        /// </summary>
        public ActivityEmailWindow(string mailid,string from)
        {
            InitializeComponent();
            UriBuilder uriBuilder = null;
            if (mailid!="-1")
            {
                uriBuilder=new UriBuilder($"{Config.ACTIVITY_EMAIL_SERVER}?mailid={mailid}&from={from}");
            }
            else {
                uriBuilder = new UriBuilder($"{Config.ACTIVITY_EMAIL_SERVER}");
            }
            // The page address is set before any subscription, so the page starts loading even if
            // no container is available.
            WebView.Source = uriBuilder.Uri.ToString();
            // The UIThread option makes these handlers run on the dispatcher, so they can close
            // the window or open dialogs directly. Because of the null-conditional chain, a
            // missing container means no subscriptions at all, with no error.
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenActivityPaymentEvent>()?.Subscribe(OpenActivityPayment,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenUGCDetailEvent>()?.Subscribe(OPenUGCDetail, Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenGameDetailEvent>()?.Subscribe(OPenGameDetail, Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Subscribe(OpenPaySucceed,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenBackpackToClose>()?.Subscribe(CloseEvent,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenPassToClose>()?.Subscribe(CloseEvent,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Subscribe(OpenItemDetail,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenTaskStoryEvent>()?.Subscribe(OpenTaskStory, Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<CloseActivityEmail>()?.Subscribe(CloseEvent,Prism.Events.ThreadOption.UIThread);
            // This subscription has no thread option, so OpenActivityPromote may run on the
            // publisher's thread; that handler marshals its dialog call through the dispatcher for
            // that reason.
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenActivityPromoteEvent>()?.Subscribe(OpenActivityPromote);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<GlobalPaymentOpenFromActivityEmailEvent>()?.Subscribe(GlobalPaymentOpen,Prism.Events.ThreadOption.UIThread);
            // Closing disposes the web view first; Closed then does the event cleanup.
            Closed += OnClosed; 
            Closing += ActivityEmailWindow_Closing;
            // OpenEmail is async void, so the constructor returns without waiting for the report
            // to finish.
            OpenEmail();
        }

        /// <summary>
        /// Any task-story event closes this window; the payload is not read.
        /// </summary>
        private void OpenTaskStory(OpenStoryPageInfo info)
        {
            this.Close();
        }

        /// <summary>
        /// Setting the origin flag to ActivityEmail is what later lets OpenPaySucceed forward a
        /// payment success from this window.
        /// </summary>
        private void GlobalPaymentOpen(GlobalPaymentInfo info)
        {
            Domain.Model.Global.OpenActivityAddress = Domain.Model.Global.OpenActivityAddressType.ActivityEmail;
            ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new SetViewModel.WndAddStringInfoClass() { StringInfo = info.Uri,Parentwnd=this });
        }
        /// <summary>
        /// Returns early when there is no token, so nothing is reported when logged out. Otherwise
        /// it reports the current character id with the current UTC time in Unix seconds, cast to
        /// int. A non-zero ErrorCode is sent to analytics and the error log, with no retry.
        /// </summary>
        private async void OpenEmail()
        {
            if (string.IsNullOrEmpty(Domain.Model.Global.Token)) 
            {
                return;
            }
            var response = await ReportUserAction( UserActionType.OpenActivityEmail, Domain.Model.Global.CurrentCharaterId.ToString(),null, (int)new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds());
            if (response.ErrorCode != 0)
            {
                string errmsg = $"上报用户打开页面失败：{response.ErrorCode},{response.ErrorMessage}";
                VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject { ["report_type"] = UserActionType.OpenActivityEmail.ToString(), ["msg"] = errmsg });
                LogUtil.LogError(new Exception(errmsg), errmsg);
            }
        }

        /// <summary>
        /// Disposing during Closing releases the web view before the window is gone. A failure is
        /// only logged, and the close is not cancelled.
        /// </summary>
        private void ActivityEmailWindow_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                WebView.Dispose();
            }
            catch (Exception ex)
            {
                LogUtil.LogError("销毁失败，Error:"+ex.ToString());
            }
        }

        /// <summary>
        /// The success is republished as OpenGetProps only when the origin flag says ActivityEmail.
        /// That flag is set by GlobalPaymentOpen or OpenActivityPayment, so payments started
        /// elsewhere are not forwarded here.
        /// </summary>
        private void OpenPaySucceed(PaySucceedInfo goodsInfo) 
        {
            if (Domain.Model.Global.OpenActivityAddress == Domain.Model.Global.OpenActivityAddressType.ActivityEmail)
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenGetProps>()?.Publish(goodsInfo);
            }
        }

        /// <summary>
        /// Closes on any item-detail event; the string is ignored.
        /// </summary>
        private void OpenItemDetail(string info) 
        {
            Close();
        }

        private void OPenGameDetail(OPenGameDetailInfo info)
        {
            this.Close();
        }

        private void OPenUGCDetail(OPenUGCDetailInfo info)
        {
            this.Close();
        }

        /// <summary>
        /// One handler serves the three parameterless close events: backpack, pass and
        /// CloseActivityEmail.
        /// </summary>
        private void CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// UpdateEmailStatus is published first. Then each subscription made in the constructor is
        /// removed, so the aggregator stops calling into this closed window. A close event is
        /// posted to analytics last.
        /// </summary>
        private void OnClosed(object? sender, EventArgs e)
        {
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<UpdateEmailStatus>()?.Publish();
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenUGCDetailEvent>()?.Unsubscribe(OPenUGCDetail);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenActivityPaymentEvent>()?.Unsubscribe(OpenActivityPayment);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenGameDetailEvent>()?.Unsubscribe(OPenGameDetail);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Unsubscribe(OpenPaySucceed);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenBackpackToClose>()?.Unsubscribe(CloseEvent);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Unsubscribe(OpenItemDetail);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OPenPassToClose>()?.Unsubscribe(CloseEvent);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<CloseActivityEmail>()?.Unsubscribe(CloseEvent);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenTaskStoryEvent>()?.Unsubscribe(OpenTaskStory);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<OpenActivityPromoteEvent>()?.Unsubscribe(OpenActivityPromote);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<GlobalPaymentOpenFromActivityEmailEvent>()?.Unsubscribe(GlobalPaymentOpen);
            VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_EMAIL_CLOSE);
        }
        /// <summary>
        /// Marks this window as the origin, then opens the payment dialog with the activity data
        /// and this window as its parent.
        /// </summary>
        private void OpenActivityPayment(ActivityInfo activityinfo)
        {
            Domain.Model.Global.OpenActivityAddress = Domain.Model.Global.OpenActivityAddressType.ActivityEmail;
            ModalDialogManager.ShowDialog(DialogType.ActivityPaymentPopup, new PetDesktopApp.ViewModels.Activity.ColdStartViewModel.AcyivityToAcyivityPaymentInfo() { ActivityInfo = activityinfo, ActivityWnd = this });
        }

        /// <summary>
        /// A null package id does nothing. Otherwise the popup data is fetched, and a null result
        /// shows no dialog.
        /// </summary>
        private async void OpenActivityPromote(int? packageid)
        {
            if (packageid is null)
            {
                return;
            }
            RelatedPopupDataInfo RelatedPopupData = await GetRequestInfo.GetRelatedPopupDataInfo(packageid);
            if (RelatedPopupData != null)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke is needed because this handler was subscribed without the
                    // UIThread option.
                    ModalDialogManager.ShowDialog(DialogType.ActivityPromote, new PromotePageInfo() { RelatedPopupData = RelatedPopupData, ParantWindow = this });
                });
        }
    }
}
