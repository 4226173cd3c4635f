// Stand-in for the TOS (Volcengine object storage) package: puts and gets objects over plain HTTP at
// {endpoint}/{bucket}/{key}, without request signing.
using System.Net;
using System.Text.RegularExpressions;
using TOS.Error;
using TOS.Model;

namespace TOS;

public interface ITosClient
{
    GetObjectOutput GetObject(GetObjectInput input);
    Task<PutObjectOutput> PutObjectAsync(PutObjectInput input, CancellationToken cancellationToken = default);
}

public class TosClientBuilder
{
    private string _endpoint = "";
    private string? _securityToken;
    private int _connectionTimeout;
    private int _requestTimeout;

    public static TosClientBuilder Builder() => new();

    /// Keys are not used: the stand-in does not sign requests.
    public TosClientBuilder SetAk(string ak) => this;
    public TosClientBuilder SetSk(string sk) => this;
    /// <summary>
    /// Ignored too, while the real client uses the region to sign requests.
    /// </summary>
    public TosClientBuilder SetRegion(string region) => this;
    /// Reads are bounded by the request timeout.
    public TosClientBuilder SetSocketTimeout(int socketTimeout) => this;

    public TosClientBuilder SetSecurityToken(string securityToken)
    {
        _securityToken = securityToken;
        return this;
    }

    public TosClientBuilder SetEndpoint(string endpoint)
    {
        _endpoint = endpoint;
        return this;
    }

    /// Milliseconds.
    public TosClientBuilder SetConnectionTimeout(int connectionTimeout)
    {
        _connectionTimeout = connectionTimeout;
        return this;
    }

    /// Milliseconds.
    public TosClientBuilder SetRequestTimeout(int requestTimeout)
    {
        _requestTimeout = requestTimeout;
        return this;
    }

    public ITosClient Build()
    {
        var handler = new SocketsHttpHandler();
        if (_connectionTimeout > 0)
        {
            handler.ConnectTimeout = TimeSpan.FromMilliseconds(_connectionTimeout);
        }
        var http = new HttpClient(handler);
        if (_requestTimeout > 0)
        {
            http.Timeout = TimeSpan.FromMilliseconds(_requestTimeout);
        }
        return new TosClient(http, _endpoint.Contains("://") ? _endpoint : "https://" + _endpoint, _securityToken);
    }
}

internal class TosClient(HttpClient http, string endpoint, string? securityToken) : ITosClient
{
    public GetObjectOutput GetObject(GetObjectInput input)
    {
        var req = NewRequest(HttpMethod.Get, input.Bucket, input.Key);
        if (!string.IsNullOrEmpty(input.IfNoneMatch))
        {
            req.Headers.TryAddWithoutValidation("If-None-Match", input.IfNoneMatch);
        }
        var resp = Check(http.Send(req, HttpCompletionOption.ResponseHeadersRead),
            r => new StreamReader(r.Content.ReadAsStream()).ReadToEnd());
        return new GetObjectOutput(resp);
    }

    public async Task<PutObjectOutput> PutObjectAsync(PutObjectInput input, CancellationToken cancellationToken = default)
    {
        var req = NewRequest(HttpMethod.Put, input.Bucket, input.Key);
        req.Content = new StreamContent(input.Content ?? Stream.Null);
        foreach (var kv in input.Meta ?? [])
        {
            req.Headers.TryAddWithoutValidation("x-tos-meta-" + kv.Key, Uri.EscapeDataString(kv.Value));
        }
        using var resp = await http.SendAsync(req, cancellationToken);
        var body = await resp.Content.ReadAsStringAsync(cancellationToken);
        Check(resp, _ => body);
        return new PutObjectOutput
        {
            ETag = resp.Headers.ETag?.Tag,
            VersionID = Header(resp, "x-tos-version-id")
        };
    }

    private HttpRequestMessage NewRequest(HttpMethod method, string bucket, string key)
    {
        var path = string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
        var req = new HttpRequestMessage(method, $"{endpoint.TrimEnd('/')}/{bucket}/{path}");
        if (!string.IsNullOrEmpty(securityToken))
        {
            req.Headers.TryAddWithoutValidation("x-tos-security-token", securityToken);
        }
        return req;
    }

    /// Throws TosServerException unless the status is a success, with Code/Message from the JSON error body when given.
    private static HttpResponseMessage Check(HttpResponseMessage resp, Func<HttpResponseMessage, string> readBody)
    {
        if (resp.IsSuccessStatusCode)
        {
            return resp;
        }
        using (resp)
        {
            var body = readBody(resp);
            var status = resp.StatusCode;
            throw new TosServerException(Field(body, "Message") ?? $"{(int)status} {resp.ReasonPhrase}")
            {
                StatusCode = (int)status,
                Code = Field(body, "Code") ?? (status == HttpStatusCode.NotFound ? "NoSuchKey" : status.ToString()),
                RequestID = Header(resp, "x-tos-request-id")
            };
        }
    }

    private static string? Field(string body, string name)
    {
        var m = Regex.Match(body, $"\"{name}\"\\s*:\\s*\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    private static string? Header(HttpResponseMessage resp, string name) =>
        resp.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;
}
