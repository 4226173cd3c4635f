/*
 * Shows a pay-success page in a web view inside a dialog and ties its lifetime to event-bus
 * messages. The constructor points the web view at a configured address and subscribes to
 * ClosePaySucceedWindow, so any publisher can close it on the UI thread. While closing, the web
 * view is disposed, and failures go to both telemetry channels. Once closed, the window clears the
 * shared pay-success info, publishes CloseColdStart, drops its subscription and reports the close.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PetDesktopApp.Views.Activity
{
    public partial class ActivityPaySucceedWindow : DialogWindow
    {
        public ActivityPaySucceedWindow()
        {
            InitializeComponent();

            Closed += ActivityPaySucceedWindow_Closed;
            Closing += ActivityPaySucceedWindow_Closing;
            // UriBuilder normalises the configured string; a malformed value throws here and the
            // window is never built.
            var builder = new UriBuilder(Config.ACTIVITY_PAY_SUCCEED_SERVER);
            WebView.Source = builder.Uri.ToString();

            Prism.Ioc.ContainerLocator.Container
                ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ClosePaySucceedWindow>()?
                .Subscribe(CloseEvent, Prism.Events.ThreadOption.UIThread);
        }

        private void ActivityPaySucceedWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The web view is disposed in Closing rather than Closed, so the browser is torn
                // down while the window still exists; this handler never cancels the close, even
                // when disposal fails.
                WebView.Dispose();
            }
            catch (System.Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE, new JObject() { ["errormsg"] = ex.ToString() });
                DataReporter.TrackEvent(TrackEvents.Webview2DestroyFailure, new Dictionary<string, object>()
                {
                    ["errormsg"] = ex.ToString()
                });
            }
        }

        private void ActivityPaySucceedWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                Global.ActivityPaySucceedInfo = string.Empty;
                Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?
                    .GetEvent<CloseColdStart>()?.Publish();

                Prism.Ioc.ContainerLocator.Container
                    ?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<ClosePaySucceedWindow>()?
                    .Unsubscribe(CloseEvent);

                VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_PAYSUCCEED_CLOSE);
            }
            catch (Exception ex)
            {
                LogUtil.LogError("销毁失败，Error:" + ex.ToString());
            }
        }

        private void CloseEvent()
        {
            Close();
        }
    }
}
