// Stand-in for the CefSharp.Wpf package (a browser engine): a control that keeps the browser's settings and renders nothing.
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public interface IWpfKeyboardHandler
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        readonly Browser browser = new();

        public string Address { get; set; }

        /// <summary>
        /// True from construction until Dispose; in CefSharp it becomes true only once the
        /// underlying browser has been created.
        /// </summary>
        public bool IsBrowserInitialized => !browser.IsClosed;

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new ObjectRepository();

        public IContextMenuHandler MenuHandler { get; set; }

        public IRequestHandler RequestHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IWpfKeyboardHandler WpfKeyboardHandler { get; set; }

        /// <summary>Raised by pages; none load here.</summary>
#pragma warning disable CS0067
        public event EventHandler<JavascriptMessageReceivedEventArgs> JavascriptMessageReceived;
#pragma warning restore CS0067

        public IBrowser GetBrowser() => browser;

        /// <summary>Nothing loads here, so the first load counts as done.</summary>
        public Task WaitForInitialLoadAsync() => Task.CompletedTask;

        public void Dispose() => browser.CloseBrowser(true);

        sealed class Browser : IBrowser, IBrowserHost
        {
            public bool IsClosed { get; private set; }

            public void Reload()
            {
            }

            public void CloseBrowser(bool forceClose) => IsClosed = true;

            public IBrowserHost GetHost() => IsClosed ? null : this;
        }

        sealed class ObjectRepository : IJavascriptObjectRepository
        {
            readonly Dictionary<string, object> objects = new();

            public INameConverter NameConverter { get; set; }

            public void Register(string name, object objectToBind, BindingOptions options) => objects[name] = objectToBind;
        }
    }
}

namespace CefSharp.Wpf.Experimental
{
    /// <summary>Passes IME-composed text to the page.</summary>
    public class WpfImeKeyboardHandler : IWpfKeyboardHandler
    {
        public WpfImeKeyboardHandler(ChromiumWebBrowser owner) => Owner = owner;

        public ChromiumWebBrowser Owner { get; }
    }
}
