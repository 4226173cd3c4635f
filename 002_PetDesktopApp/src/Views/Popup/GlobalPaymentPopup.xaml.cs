/*
 * Hosts a payment page in a web view inside a dialog window, and the window closes itself when any
 * of three payment-success events arrives. The constructor loads the page address from the
 * passed-in info object, subscribes to the events on the UI thread, and hooks Closing and Closed.
 * Closing disposes the web view and reports any failure. Closed removes the subscriptions, so the
 * event aggregator stops calling a window that has already closed.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Popup
{
    public partial class GlobalPaymentPopup : DialogWindow
    {
        /// <summary>
        /// Carries the address to open; its StringInfo is read once, when the page is loaded.
        /// </summary>
        private SetViewModel.WndAddStringInfoClass wndaddinfo { get; set; }

        public GlobalPaymentPopup(SetViewModel.WndAddStringInfoClass wndaddstring)
        {
            InitializeComponent();
            wndaddinfo = wndaddstring;
            // Must run after InitializeComponent, because it sets the Source of the WebView
            // control.
            LoadedWebView();
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Subscribe(PageClose, ThreadOption.UIThread);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Subscribe(PaySuccessToClose, ThreadOption.UIThread);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Subscribe(CloseWnd, ThreadOption.UIThread);
            Closing += GlobalPaymentPopup_Closing;
            Closed += GlobalPaymentPopup_Closed;
        }

        private void CloseWnd()
        {
            Close();
        }

        private void LoadedWebView()
        {
            UriBuilder uri = new UriBuilder(wndaddinfo.StringInfo);
            WebView.Source = uri.Uri.ToString();
        }

        private void GlobalPaymentPopup_Closed(object? sender, EventArgs e)
        {
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Unsubscribe(PageClose);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Unsubscribe(PaySuccessToClose);
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Unsubscribe(CloseWnd);
        }

        private void GlobalPaymentPopup_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                // Disposal failures are caught so the window still closes; the exception text goes
                // to both reporting channels.
                WebView.Dispose();
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE, new JObject()
                {
                    ["errormsg"] = ex.ToString()
                });
                DataReporter.TrackEvent(TrackEvents.Webview2DestroyFailure, new Dictionary<string, object>()
                 {
                     ["errormsg"] = ex.ToString()
                 });
            }
        }

        private void PaySuccessToClose(PaySucceedInfo paySucceedInfo)
        {
            Close();
        }

        private void PageClose(PaySuccessInfo info)
        {
            Close();
        }
    }
}
