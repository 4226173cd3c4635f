/*
 * Shows a payment web page in a dialog for one activity, passing the activity's fields to the page
 * as query parameters. The constructor subscribes to four aggregator events. Payment-success
 * messages are relayed into the page as JSON, and the close, activity-paid and pass-paid events
 * close the dialog. Closing asks the activity page to refresh and disposes the web view. Closed
 * removes the four subscriptions and records a close event, and failures at either stage go to
 * analytics.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Web;
using PetDesktopApp.Helper.Volc.data;
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// ActivityPaymentPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityPaymentPopup : DialogWindow
    {
        /// <summary>
        /// Query parameters already in the configured address are kept, and these six keys are set
        /// or overwritten. For example, from 3 and pay_package_id 10 produce
        /// "From=3&amp;pay_package_id=10&amp;item_id=…".
        /// </summary>
        public ActivityPaymentPopup(ActivityInfo activityinfo)
        {
            InitializeComponent();
            UriBuilder uriBuilder=new UriBuilder(Config.ACTIVITY_PAYMENT_SERVER);
            NameValueCollection collection=HttpUtility.ParseQueryString(uriBuilder.Query);
            collection["From"]=activityinfo.from.ToString();
            collection["pay_package_id"]=activityinfo.pay_package_id.ToString();
            collection["item_id"]=activityinfo.item_id.ToString();
            collection["item_type"]=activityinfo.item_type.ToString();
            // The two flags are written as lowercase "true" or "false". Any value other than true
            // becomes "false".
            collection["is_renewal"]=activityinfo.is_renewal==true?"true":"false";
            collection["is_include_vip"]=activityinfo.is_include_vip ==true ?"true":"false";
            // The collection from ParseQueryString formats itself back into an encoded query
            // string here.
            uriBuilder.Query=collection.ToString();
            WebView.Source = uriBuilder.Uri.ToString();
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Subscribe(PaySuccessInfo, Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaymentCloseEvent>()?.Subscribe(CloseWnd,Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Subscribe(OpenPaySucceed, Prism.Events.ThreadOption.UIThread);
            Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Subscribe(CloseWnd,Prism.Events.ThreadOption.UIThread);
            Closed += ActivityPaymentPopup_Closed;
            Closing += ActivityPaymentPopup_Closing;
        }

        /// <summary>
        /// The refresh event is published before disposal, so the activity page updates even if
        /// disposal then fails. Exceptions go to both analytics channels, and the close still goes
        /// ahead.
        /// </summary>
        private void ActivityPaymentPopup_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>().GetEvent<RefreshActivityPageEvent>().Publish();
                WebView.Dispose();
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE, new JObject { { "errormsg", ex.ToString() } });
                Helper.DataReport.DataReporter.TrackEvent(Helper.DataReport.TrackEvents.Webview2DestroyFailure, new Dictionary<string, object> { ["errormsg"] = ex.ToString() });
            }
        }

        /// <summary>
        /// A successful activity payment closes the dialog; the goods info is not used.
        /// </summary>
        private void OpenPaySucceed(PaySucceedInfo goodsInfo)
        {
            Close();
        }

        private void CloseWnd()
        {
            Close();
        }

        /// <summary>
        /// Sends the trade number and coin change to the page as compact JSON. Nothing is sent if
        /// WebView is null. Send errors are logged and reported, not rethrown.
        /// </summary>
        private void PaySuccessInfo(PaySuccessInfo changecoins)
        {
            if (WebView != null)
            {
                JObject json = new JObject();
                json["out_trade_no"] = changecoins.OutTradeNo;
                json["change_coins"] = changecoins.ChangeCoins;
                Dispatcher.Invoke(() => {
                    try
                    {
                        WebView.PostWebMessage(json.ToString(Newtonsoft.Json.Formatting.None),true);
                    }
                    catch (Exception e)
                    {
                        LogUtil.LogError(e, "Report Message To Pay Page Error:"+e.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_PAYMENT_ERROR);
                    }

                } );
            }
        }

        /// <summary>
        /// Removes the four constructor subscriptions so this closed dialog is no longer called.
        /// Any exception is reported as a close error instead of being thrown.
        /// </summary>
        private void ActivityPaymentPopup_Closed(object? sender, EventArgs e)
        {
            try
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Unsubscribe(PaySuccessInfo);
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaymentCloseEvent>()?.Unsubscribe(CloseWnd);
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Unsubscribe(OpenPaySucceed);
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Unsubscribe(CloseWnd);
                Helper.Volc.data.VolcDataRequestManager.Instance.Post(Helper.Volc.data.VolcEvents.ACTIVITY_PAYMENT_CLOSE);
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_PAYMENT_CLOSE_ERROR,new JObject { { "errormsg", ex.ToString() } });
            }
        }
    }
}
