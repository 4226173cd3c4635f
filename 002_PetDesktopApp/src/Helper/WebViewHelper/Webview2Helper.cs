using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace PetDesktopApp.Helper.WebViewHelper
{
    /// <summary>
    /// WebView2 内核的网页控件助手: 用以画面合成方式绘制的 WebView2CompositionControl，
    /// 可放在透明窗口中(角色窗口)，其上的 WPF 元素也能盖住网页
    /// </summary>
    public class Webview2Helper : WebviewHelperBase
    {
        /// <summary>
        /// Null until CreateBroswer has set WebView, so every member below requires CreateBroswer
        /// to have run first.
        /// </summary>
        private IWebView2 Browser => WebView as IWebView2;

        public override FrameworkElement CreateBroswer()
        {
            var webView2 = new WebView2CompositionControl
            {
                // 与角色商店页面的 WebView2 同一用户数据目录，须用同样的启动参数(本地页面跨域读取模型文件)
                CreationProperties = new CoreWebView2CreationProperties { AdditionalBrowserArguments = "--disable-web-security" }
            };

            WebView = webView2;

            // Registering here makes this helper reachable by BroadCast and ShowAllDevTools until
            // Dispose.
            lock (_WebViews)
            {
                _WebViews.Add(this);
            }

            return webView2;
        }

        public override async Task InitWebView(Uri url, Dictionary<string, object> hostObjectsToScript)
        {
            // CoreWebView2 is null until this completes; the settings and host objects below need
            // it.
            await Browser.EnsureCoreWebView2Async();
            Browser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

            if (hostObjectsToScript != null)
            {
                foreach (var item in hostObjectsToScript)
                {
                    // Host objects are added before navigation, so the first page loaded can
                    // already use them.
                    Browser.CoreWebView2.AddHostObjectToScript(item.Key, item.Value);
                }
            }

            if (url != null)
            {
                Navigate(url);
            }
        }

        /// <summary>
        /// WebView2 只支持不透明或全透明的底色；没有纯色画刷时透明
        /// </summary>
        public override void SetBackground(Brush bk)
        {
            var color = (bk as SolidColorBrush)?.Color ?? Colors.Transparent;
            Browser.DefaultBackgroundColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public override void Navigate(Uri url)
        {
            Browser.Source = url;
        }

        public override async Task Reload()
        {
            await Browser.EnsureCoreWebView2Async();
            Browser.CoreWebView2.Reload();
        }

        public override string GetCurrentUrl()
        {
            // Null before any navigation.
            return Browser.Source?.AbsoluteUri;
        }

        public override async Task ClearBrowserCache()
        {
            await Browser.EnsureCoreWebView2Async();
            // Clears the HTTP cache through the DevTools protocol; the method takes no parameters,
            // hence "{}".
            await Browser.CoreWebView2.CallDevToolsProtocolMethodAsync("Network.clearBrowserCache", "{}");
        }

        /// <summary>
        /// 把当前画面以 PNG 写入流；页面内容尚未加载时截图失败，返回 false
        /// </summary>
        public override async Task<bool> CapturePreviewAsync(Stream imageStream)
        {
            try
            {
                // Nothing initializes the control here; a null CoreWebView2 throws, and that also
                // returns false.
                await Browser.CoreWebView2.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, imageStream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override async Task ShowDevTools()
        {
            await Browser.EnsureCoreWebView2Async();
            Browser.CoreWebView2.OpenDevToolsWindow();
        }

        /// <summary>
        /// 网页发来的字符串原样交给回调，其它类型的消息以 JSON 交给回调
        /// </summary>
        public override Task SubscribeWebMessageReceive(Action<string> onWebMessageReceived)
        {
            // A null callback subscribes nothing. Each call adds another handler.
            if (onWebMessageReceived != null)
                Browser.WebMessageReceived += (s, e) =>
                {
                    var json = e.WebMessageAsJson;
                    // A JSON string literal starts with a quote. Objects, numbers and other values
                    // are passed on as JSON text.
                    onWebMessageReceived(json.StartsWith('"') ? e.TryGetWebMessageAsString() : json);
                };
            return Task.CompletedTask;
        }

        /// <summary>
        /// 控件未初始化时消息丢弃
        /// </summary>
        public override void PostWebMessage(string msg, bool IsPostAsJson = false)
        {
            if (IsPostAsJson)
            {
                Browser.CoreWebView2?.PostWebMessageAsJson(msg);
            }
            else
            {
                Browser.CoreWebView2?.PostWebMessageAsString(msg);
            }
        }

        /// <summary>
        /// 以前缀开头的请求交给回调，回调返回 null 时照常加载
        /// </summary>
        public override async void SetHookWebResourceRequested(string hookUrlPrefix, Func<string, HookWebRequestResponse> getContentStreamFunc)
        {
            await Browser.EnsureCoreWebView2Async();
            var core = Browser.CoreWebView2;
            // The "*" matches every URL that starts with the prefix, for all resource kinds and
            // sources.
            core.AddWebResourceRequestedFilter(hookUrlPrefix + "*", CoreWebView2WebResourceContext.All, CoreWebView2WebResourceRequestSourceKinds.All);
            core.WebResourceRequested += (s, e) =>
            {
                // Called for each matching request; a null result leaves e.Response unset.
                var reqResult = getContentStreamFunc(e.Request.Uri);
                if (reqResult != null)
                {
                    // The returned stream becomes the response body. The status is always 200,
                    // with only a Content-Type header.
                    e.Response = core.Environment.CreateWebResourceResponse(reqResult.Content, 200, "OK", "Content-Type: " + reqResult.MimeType);
                }
            };
        }

        public override void Dispose()
        {
            // The helper is removed from the list before its control is disposed, all under the
            // same lock.
            lock (_WebViews)
            {
                _WebViews.Remove(this);
                (WebView as IDisposable)?.Dispose();
            }
        }
    }
}
