/*
 * Payment dialog that shows the payment web page in a WebView, with the URL tagged by where the
 * dialog was opened from. The constructor subscribes to three event-aggregator events on the UI
 * thread, and Closed unsubscribes them: a close request, a payment-success message passed on to
 * the page as JSON, and a request to open the global payment dialog over this window. Closing
 * disposes the WebView and reports any disposal failure to both analytics channels. Loaded sets
 * the height by region and reports the page view.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace PetDesktopApp.Views.Set
{
    public partial class PaymentPopup : Control.DialogWindow
    {
        public string PageOpenFrom { get; set; }//页面打开来源
        public PaymentPopup(string from)
        {
            InitializeComponent();
            PageOpenFrom = from;

            // The source is merged into the configured URL's existing query string, so other
            // parameters are kept and an existing From is replaced; for example a base query of
            // ?a=1 with from "menu" gives ?a=1&From=menu.
            UriBuilder builder = new UriBuilder(Config.Payment_SERVE);

            NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);

            query["From"] = from;

            builder.Query = query.ToString();

            WebView.Source = builder.Uri.ToString();

            // Each subscription here is paired with an Unsubscribe in PaymentPopup_Closed, so a
            // closed popup stops receiving these events.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ClosePaymentPage>().Subscribe(PaySuccessToClose, ThreadOption.UIThread);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Subscribe(PaySuccessInfo, ThreadOption.UIThread);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<GlobalPaymentOpenFromPaymentEvent>()?.Subscribe(GlobalPaymentOpen, ThreadOption.UIThread);

            Loaded += PaymentPopup_Loaded;
            Closed += PaymentPopup_Closed; ;
            Closing += PaymentPopup_Closing;
        }
        void PaySuccessToClose()
        {
            Close();
        }


        private void GlobalPaymentOpen(GlobalPaymentInfo info)
        {
            Global.OpenActivityAddress = Global.OpenActivityAddressType.None;

            // This popup is passed as Parentwnd so the global payment dialog opens over it.
            ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new SetViewModel.WndAddStringInfoClass()
            {
                StringInfo = info.Uri,
                Parentwnd = this,
            });
        }

        private void PaymentPopup_Closing(object sender, CancelEventArgs e)
        {
            //释放webview2资源，释放报错时上报数据
            try
            {
                // Disposal happens in Closing, while the window still exists; the catch keeps a
                // failed disposal from stopping the close and reports the error text to both
                // analytics paths.
                WebView.Dispose();//释放支付webview2窗口资源
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE,new JObject()
                {
                    {"errormsg",ex.ToString()}
                });
                DataReporter.TrackEvent(TrackEvents.Webview2DestroyFailure, new Dictionary<string, object>()
                {
                    {
                        "errormsg",ex.ToString()
                    }
                });
            }
        }



        private void PaymentPopup_Closed(object sender, EventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_PAGE_CLOSE);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ClosePaymentPage>().Unsubscribe(PaySuccessToClose);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Unsubscribe(PaySuccessInfo);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<GlobalPaymentOpenFromPaymentEvent>()?.Unsubscribe(GlobalPaymentOpen);

        }

        private void PaySuccessInfo(PaySuccessInfo changecoins)
        {

            if (WebView != null)
            {
                // The payload is sent unindented, for example
                // {"out_trade_no":"A1","change_coins":10}.
                JObject jsonObject = new JObject();
                jsonObject["out_trade_no"] = changecoins.OutTradeNo;
                jsonObject["change_coins"] = changecoins.ChangeCoins;

                // Invoke runs the post on the UI thread and waits for it to finish; the
                // subscription already delivers on the UI thread, so here it runs right away.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Newtonsoft.Json.Formatting.None), true);
                    }
                    catch (Exception ex)
                    {
                        Helper.Log.LogUtil.LogError(ex,"Report Message To Pay Page Error:" + ex.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_PAYMENT_ERROR);
                    }
                });
            }
        }

        private void PaymentPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Height is set on Loaded, so it overrides any height given in the markup.
            if (Helper.Config.AREA == "cn")//国内地区支付页面内嵌了二维码，窗口高度需要设置得更高
            {
                Height = 550;
            }
            else
            {
                Height = 500;
            }
            // Reports the page view with the same source value that was put into the URL query.
            VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_PAGE, new JObject()
            {
                { "From", PageOpenFrom}
            });
        }
    }
}
