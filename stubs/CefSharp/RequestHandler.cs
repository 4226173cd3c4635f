// Stand-in for the CefSharp package (a browser engine): base classes the program overrides.
namespace CefSharp.Handler;

public class RequestHandler : IRequestHandler
{
    protected virtual void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
    {
    }

    /// <summary>Null: the request takes its default path.</summary>
    protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
        bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) => null;
}

public class ResourceRequestHandler : IResourceRequestHandler
{
    /// <summary>Null: the resource comes from the network.</summary>
    protected virtual IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request) => null;
}
