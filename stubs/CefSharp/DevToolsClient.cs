// Stand-in for the CefSharp package (a browser engine): no engine runs here, so there is no cache to clear.
namespace CefSharp.DevTools;

public class DevToolsClient
{
    public NetworkClient Network { get; } = new();
}

public class NetworkClient
{
    public Task ClearBrowserCacheAsync() => Task.CompletedTask;
}
