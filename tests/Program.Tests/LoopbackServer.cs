using System.Net;
using System.Net.Sockets;
using System.Text;
using PetService.Http;

namespace Program.Tests;

/// <summary>
/// A back end on loopback: answers each request with the next queued reply and records what it saw.
/// </summary>
public sealed class LoopbackServer : IDisposable
{
    public record Seen(string Method, string Path, string Query, string Body, WebHeaderCollection Headers);

    private readonly HttpListener _listener = new();
    private readonly Queue<(int Status, string Body)> _replies = new();
    public List<Seen> Requests { get; } = new();
    public string Url { get; }

    public LoopbackServer()
    {
        // HttpListener needs a concrete port in its prefix, so FreePort finds one by briefly
        // binding port 0.
        Url = $"http://127.0.0.1:{FreePort()}";
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>Queues a reply and points the client at this server.</summary>
    public LoopbackServer Reply(string json, int status = 200)
    {
        lock (_replies) _replies.Enqueue((status, json));
        // Every Reply repoints the global HttpManager, so the latest server receives all client
        // traffic.
        HttpManager.Instance.SetServerIp(Url);
        return this;
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once Dispose closes the listener, which ends this loop.
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            string body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
            // Recorded before the reply is written, so Requests keeps arrival order.
            lock (Requests) Requests.Add(new Seen(ctx.Request.HttpMethod, ctx.Request.Url!.AbsolutePath, ctx.Request.Url.Query, body, (WebHeaderCollection)ctx.Request.Headers));
            (int status, string reply) = (200, "{\"code\":0,\"msg\":\"ok\",\"data\":{}}");
            // With the queue empty, the default success envelope is sent.
            lock (_replies) if (_replies.Count > 0) (status, reply) = _replies.Dequeue();
            var bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
