// Stand-in for the CefSharp package (a browser engine): no engine runs here, so nothing is loaded or shown.
namespace CefSharp;

public interface IWebBrowser
{
    bool IsBrowserInitialized { get; }

    IBrowser GetBrowser();
}

public interface IBrowser
{
    void Reload();

    void CloseBrowser(bool forceClose);

    IBrowserHost GetHost();
}

public interface IBrowserHost
{
}

public interface IFrame
{
}

public interface IRequest
{
    string Url { get; }
}

public interface INameConverter
{
}

public class BindingOptions
{
}

/// <summary>Objects that pages may bind to by name.</summary>
public interface IJavascriptObjectRepository
{
    INameConverter NameConverter { get; set; }

    void Register(string name, object objectToBind, BindingOptions options);
}

public class JavascriptMessageReceivedEventArgs : EventArgs
{
    public JavascriptMessageReceivedEventArgs(object message) => Message = message;

    public object Message { get; }
}

public static class WebBrowserExtensions
{
    /// <summary>Null until the browser exists and after it is closed.</summary>
    public static IBrowserHost GetBrowserHost(this IWebBrowser browser) => browser.IsBrowserInitialized ? browser.GetBrowser()?.GetHost() : null;

    /// <summary>No page runs here, so the script goes nowhere.</summary>
    public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
    {
    }

    /// <summary>No engine here has developer tools to show.</summary>
    public static void ShowDevTools(this IWebBrowser browser)
    {
    }

    public static DevTools.DevToolsClient GetDevToolsClient(this IWebBrowser browser) => new();
}
