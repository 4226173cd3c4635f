/*
 * Wraps a CefSharp WPF browser control behind the common web-view helper interface, together with
 * the handlers it installs. CreateBroswer must run first: it builds the control, stores it in
 * WebView and adds the helper to the shared _WebViews list, which Dispose removes it from under a
 * lock. InitWebView then attaches the context-menu, request and download handlers and registers
 * script-visible host objects before setting the start address. Requests whose URL starts with a
 * prefix given to SetHookWebResourceRequested are answered by a caller function instead of the
 * network. Messages reach the page as 'message' events on window.chrome.webview and come back
 * through JavascriptMessageReceived.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.Wpf;
using CefSharp.Wpf.Experimental;

using Newtonsoft.Json;

using PetDesktopApp.Helper.Log;

using System.IO;
using System.Windows;

namespace PetDesktopApp.Helper.WebViewHelper
{
    public class CefBrowserHelper : WebviewHelperBase
    {
        /// <summary>
        /// A single handler per helper: InitWebView installs this instance and
        /// SetHookWebResourceRequested updates its hook, so the hook may be set before or after
        /// initialization.
        /// </summary>
        CefRequestHandler _RequestHandler = new CefRequestHandler();

        public override void SetBackground(System.Windows.Media.Brush bk)
        {
            (WebView as ChromiumWebBrowser).Background = bk;
        }

        public override async Task Reload()
        {
            // Waits for the first page load so the underlying browser exists before it is
            // reloaded.
            await (WebView as ChromiumWebBrowser).WaitForInitialLoadAsync();
            (WebView as ChromiumWebBrowser).GetBrowser().Reload();
        }

        public override async Task ClearBrowserCache()
        {
            await (WebView as ChromiumWebBrowser).WaitForInitialLoadAsync();
            // The DevTools client needs a created browser, hence the wait above.
            await (WebView as ChromiumWebBrowser).GetDevToolsClient().Network.ClearBrowserCacheAsync();
        }

        public override async Task<bool> CapturePreviewAsync(Stream imageStream)
        {
            return false;
        }

        public override async Task SubscribeWebMessageReceive(Action<string> onWebMessageReceived)
        {
            // A null callback subscribes nothing; each call with a callback adds another handler,
            // so repeated calls deliver each message more than once.
            if (onWebMessageReceived != null)
                (WebView as ChromiumWebBrowser).JavascriptMessageReceived += (s, d) =>
                {
                    // The message arrives as an object; a null message is passed on as a null
                    // string.
                    var result = d.Message?.ToString();

                    onWebMessageReceived?.Invoke(result);
                };
        }

        public override void Navigate(Uri url)
        {
            (WebView as ChromiumWebBrowser).Address = url.ToString();
        }

        public override async Task ShowDevTools()
        {
            var chromiumWebBrowser = WebView as ChromiumWebBrowser;

            // If the browser is not created yet, the helper waits for the first load before
            // opening DevTools.
            if (chromiumWebBrowser.IsBrowserInitialized)
            {
                chromiumWebBrowser.ShowDevTools();
            }
            else
            {
                await chromiumWebBrowser.WaitForInitialLoadAsync();
                chromiumWebBrowser.ShowDevTools();
            }
        }

        public override FrameworkElement CreateBroswer()
        {
            var chromiumWebBrowser = new ChromiumWebBrowser();

            // The IME-aware keyboard handler lets composed text input reach the page.
            chromiumWebBrowser.WpfKeyboardHandler = new WpfImeKeyboardHandler(chromiumWebBrowser);

            WebView = chromiumWebBrowser;

            _WebViews.Add(this);

            return WebView as FrameworkElement;
        }

        public override void PostWebMessage(string msg, bool IsPostAsJson = false)
        {
            var script = $"window.chrome.webview.dispatchEvent(new CustomEvent('message'));";

            // Escapes quotes, backslashes and line breaks so msg fits in the single-quoted script
            // literal; for JSON, {"a":1} becomes {\"a\":1}, which the page reads back as the text
            // {"a":1} and JSON.parse turns into an object.
            msg = System.Web.HttpUtility.JavaScriptStringEncode(msg);

            if (IsPostAsJson)
            {
                script = $"window.chrome.webview.dispatchEvent(new CustomEvent('message',{{detail:JSON.parse('{msg}')}}));";
            }
            else
            {
                script = $"window.chrome.webview.dispatchEvent(new CustomEvent('message',{{detail:'{msg}'}}));";
            }

            var chromiumWebBrowser = WebView as ChromiumWebBrowser;

            // With no browser host yet, the message is dropped rather than queued.
            if (chromiumWebBrowser != null && chromiumWebBrowser.IsInitialized && chromiumWebBrowser.GetBrowserHost() != null)
            {
                chromiumWebBrowser.ExecuteScriptAsync(script);
            }
        }

        public override async Task InitWebView(Uri url, Dictionary<string, object> hostObjectsToScript)
        {
            if (WebView is ChromiumWebBrowser wb)
            {
                // A null converter keeps the member names of registered objects as they are
                // written in .NET instead of converting them.
                wb.JavascriptObjectRepository.NameConverter = null;
                wb.MenuHandler = new CefMenuHandler();
                wb.RequestHandler = _RequestHandler;
                wb.DownloadHandler = new CefDownload();

                if (hostObjectsToScript != null)
                {
                    foreach (var item in hostObjectsToScript)
                    {
                        // Each object is registered under its key before the address is set below.
                        wb.JavascriptObjectRepository.Register(item.Key, item.Value, null);
                    }
                }

                if (url != null)
                {
                    // Setting Address starts navigation; a null url leaves the browser where it
                    // is.
                    wb.Address = url.ToString();
                }
            }
        }

        public override void Dispose()
        {
            // The lock guards the list shared by all helpers.
            lock (_WebViews)
            {
                _WebViews.Remove(this);
                var ChromiumWeb = WebView as ChromiumWebBrowser;

                if (ChromiumWeb != null)
                {
                    // Only a created browser can be closed; true forces the close without waiting
                    // on the page's unload handlers.
                    if (ChromiumWeb.IsBrowserInitialized)
                    {
                        ChromiumWeb.GetBrowser().CloseBrowser(true);
                    }
                    ChromiumWeb.Dispose();
                }
            }
        }

        public override void SetHookWebResourceRequested(string hookUrlPrefix, Func<string, HookWebRequestResponse> getContentStreamFunc)
        {
            _RequestHandler.SetResourceHook(hookUrlPrefix, new ResourceRequestLocalHandler(getContentStreamFunc));
        }

        public override string GetCurrentUrl()
        {
            return (WebView as ChromiumWebBrowser).Address;
        }
    }

    /// <summary>
    /// 菜单处理
    /// </summary>
    public class CefMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// 屏蔽菜单选项
        /// </summary>
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            // With no items left, CEF shows no menu at all.
            model.Clear();
        }

        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            // False keeps CEF's default menu handling, which has nothing to show after the clear
            // above.
            return false;
        }
    }

    public class CefRequestHandler : RequestHandler
    {
        /// <summary>
        /// Both stay null until SetResourceHook runs; until then every request goes to the base
        /// handler.
        /// </summary>
        string hookPrefixUri = null;

        IResourceRequestHandler resourceReqHandler;

        public void SetResourceHook(string hookUrlPrefix, IResourceRequestHandler resourceRequestHandler)
        {
            this.hookPrefixUri = hookUrlPrefix;

            this.resourceReqHandler = resourceRequestHandler;
        }

        protected override void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
            LogUtil.LogError("[CEF] 渲染进程出现错误,Reload");

            base.OnRenderProcessTerminated(chromiumWebBrowser, browser, status);

            // Reloading replaces the terminated render process with a fresh page load.
            browser.Reload();
        }

        protected override IResourceRequestHandler? GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (resourceReqHandler != null && !string.IsNullOrEmpty(hookPrefixUri) && request.Url.StartsWith(hookPrefixUri))
            {
                return resourceReqHandler;
            }

            return base.GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);
        }
    }

    public class ResourceRequestLocalHandler : CefSharp.Handler.ResourceRequestHandler
    {
        Func<string, HookWebRequestResponse> hookContentStreamFunc;

        public ResourceRequestLocalHandler(Func<string, HookWebRequestResponse> hookContentStreamFunc)
        {
            this.hookContentStreamFunc = hookContentStreamFunc;
        }

        protected override IResourceHandler? GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            if (hookContentStreamFunc != null)
            {
                // The caller decides per URL; returning null falls back to normal loading.
                var reqResult = hookContentStreamFunc(request.Url);

                if (reqResult != null)
                {
                    // The returned stream is served as the response body with the given MIME type.
                    return ResourceHandler.FromStream(reqResult.Content, reqResult.MimeType);
                }
            }

            return base.GetResourceHandler(chromiumWebBrowser, browser, frame, request);
        }
    }

    public class CefDownload : IDownloadHandler
    {
        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            // Every download is permitted.
            return true;
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // The callback is used once and disposed by the using block.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    // The default path is a fixed folder in the user's profile plus the server's
                    // suggested file name; showDialog lets the user change it.
                    var downloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ChatGPTDownLoad", downloadItem.SuggestedFileName);
                    callback.Continue(downloadPath, showDialog: true);
                }
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }
}
