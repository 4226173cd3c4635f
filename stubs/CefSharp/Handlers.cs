// Stand-in for the CefSharp package (a browser engine): the handler contracts the program implements.
using System.IO;

namespace CefSharp;

/// <summary>
/// Empty in this stub, unlike CefSharp, where these enums list values such as the menu command ids.
/// </summary>
public enum CefMenuCommand
{
}

public enum CefEventFlags
{
}

public enum CefTerminationStatus
{
}

public interface IContextMenuParams
{
}

public interface IMenuModel
{
    void Clear();
}

public interface IRunContextMenuCallback
{
}

public interface IContextMenuHandler
{
    void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

    bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

    void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

    bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
}

public interface IRequestHandler
{
}

public interface IResourceRequestHandler
{
}

public interface IResourceHandler
{
}

/// <summary>A response made from a stream.</summary>
public class ResourceHandler : IResourceHandler
{
    public Stream Stream { get; private set; }

    public string MimeType { get; private set; }

    public static ResourceHandler FromStream(Stream stream, string mimeType) => new() { Stream = stream, MimeType = mimeType };
}

public class DownloadItem
{
    public string SuggestedFileName { get; set; }
}

public interface IBeforeDownloadCallback : IDisposable
{
    bool IsDisposed { get; }

    void Continue(string downloadPath, bool showDialog);
}

public interface IDownloadItemCallback
{
}

public interface IDownloadHandler
{
    bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod);

    void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

    void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
}
