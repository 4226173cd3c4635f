using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Text;

namespace PetDesktopApp.Helper.WebViewHelper
{
    /// <summary>
    /// 网页控件助手的基类: 浏览器内核的操作由子类实现(程序用 Webview2Helper)；
    /// 等待首次加载、文档创建时注入脚本和导航完成通知在 WebView2 控件(IWebView2)上实现，其它内核上首次加载视为已完成
    /// </summary>
    public abstract class WebviewHelperBase
    {
        /// <summary>
        /// 所有已创建控件且未释放的助手
        /// </summary>
        protected static readonly List<WebviewHelperBase> _WebViews = new();

        public object WebView { get; protected set; }

        private EventHandler<CoreWebView2NavigationCompletedEventArgs> _navigationCompleted;

        private readonly List<string> _documentCreatedScriptIds = new();

        public static WebviewHelperBase Resolve()
        {
            return new Webview2Helper();
        }

        /// <summary>
        /// 把一条 JSON 消息发给所有打开的网页
        /// </summary>
        public static void BroadCast(string msg)
        {
            foreach (var helper in Alive())
            {
                helper.PostWebMessage(msg, true);
            }
        }

        public static void ShowAllDevTools()
        {
            foreach (var helper in Alive())
            {
                _ = helper.ShowDevTools();
            }
        }

        private static WebviewHelperBase[] Alive()
        {
            lock (_WebViews)
            {
                return _WebViews.ToArray();
            }
        }

        public abstract FrameworkElement CreateBroswer();

        public abstract Task InitWebView(Uri url, Dictionary<string, object> hostObjectsToScript);

        public abstract void SetBackground(Brush bk);

        public abstract void Navigate(Uri url);

        public abstract Task Reload();

        public abstract string GetCurrentUrl();

        public abstract Task ClearBrowserCache();

        public abstract Task<bool> CapturePreviewAsync(Stream imageStream);

        public abstract Task ShowDevTools();

        public abstract Task SubscribeWebMessageReceive(Action<string> onWebMessageReceived);

        public abstract void PostWebMessage(string msg, bool IsPostAsJson = false);

        public abstract void SetHookWebResourceRequested(string hookUrlPrefix, Func<string, HookWebRequestResponse> getContentStreamFunc);

        public abstract void Dispose();

        public Task WaitForInitialLoadAsync()
        {
            return WebView is IWebView2 wv ? wv.EnsureCoreWebView2Async() : Task.CompletedTask;
        }

        public async Task AddScriptToExecuteOnDocumentCreatedAsync(string script)
        {
            if (WebView is IWebView2 wv)
            {
                await wv.EnsureCoreWebView2Async();
                _documentCreatedScriptIds.Add(await wv.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script));
            }
        }

        /// <summary>
        /// 移除此前在文档创建时注入的脚本，之后打开的网页不再执行它们
        /// </summary>
        public void RemoveScriptsToExecuteOnDocumentCreated()
        {
            if (WebView is IWebView2 wv && wv.CoreWebView2 != null)
            {
                _documentCreatedScriptIds.ForEach(wv.CoreWebView2.RemoveScriptToExecuteOnDocumentCreated);
            }
            _documentCreatedScriptIds.Clear();
        }

        /// <summary>
        /// 只保留一个订阅，再次订阅替换前一个；处理方法收到的 sender 是 CoreWebView2
        /// </summary>
        public async Task NavigationCompletedSubscribe(Action<object, EventArgs> action)
        {
            await NavigationCompletedUnsubscribe();
            if (WebView is IWebView2 wv)
            {
                _navigationCompleted = (s, e) => action(wv.CoreWebView2, e);
                wv.NavigationCompleted += _navigationCompleted;
            }
        }

        public Task NavigationCompletedUnsubscribe()
        {
            if (WebView is IWebView2 wv && _navigationCompleted != null)
            {
                wv.NavigationCompleted -= _navigationCompleted;
            }
            _navigationCompleted = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 显示一段 HTML: 以 data: 地址导航，各内核通用
        /// </summary>
        public Task NavigationToString(string html)
        {
            Navigate(new Uri("data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(html))));
            return Task.CompletedTask;
        }
    }
}
