// Stand-in for the Aliyun.OSS package: puts and gets objects over plain HTTP at {endpoint}/{bucket}/{key},
// without request signing.
using System.Net;
using System.Text.RegularExpressions;
using Aliyun.OSS.Common;

namespace Aliyun.OSS;

public class OssClient
{
    private static readonly HttpClient Http = new();
    private readonly string _endpoint;
    private readonly string? _securityToken;
    private readonly ClientConfiguration _configuration;

    /// Keys are not used: the stand-in does not sign requests.
    public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
        ClientConfiguration configuration)
    {
        _endpoint = endpoint.Contains("://") ? endpoint : "https://" + endpoint;
        _securityToken = securityToken;
        _configuration = configuration;
    }

    /// Without signing the region is not needed.
    public void SetRegion(string region) { }

    public OssObject GetObject(GetObjectRequest request)
    {
        var resp = SendAsync(() =>
        {
            var req = NewRequest(HttpMethod.Get, request.BucketName, request.Key);
            if (request.NonmatchingETagConstraints.Count > 0)
            {
                req.Headers.TryAddWithoutValidation("If-None-Match", string.Join(", ", request.NonmatchingETagConstraints));
            }
            return Task.FromResult(Http.Send(req, HttpCompletionOption.ResponseHeadersRead));
        }).GetAwaiter().GetResult();
        Check(resp, () => new StreamReader(resp.Content.ReadAsStream()).ReadToEnd());
        return new OssObject(resp);
    }

    public async Task<PutObjectResult> PutObjectAsync(PutObjectRequest request, CancellationToken cancellationToken)
    {
        var content = request.Content;
        var start = content.CanSeek ? content.Position : 0;
        using var resp = await SendAsync(() =>
        {
            var req = NewRequest(HttpMethod.Put, request.BucketName, request.Key);
            if (content.CanSeek)
            {
                content.Position = start;
            }
            req.Content = new StreamContent(content);
            foreach (var kv in request.Metadata?.UserMetadata ?? new Dictionary<string, string>())
            {
                req.Headers.TryAddWithoutValidation("x-oss-meta-" + kv.Key, Uri.EscapeDataString(kv.Value));
            }
            return Http.SendAsync(req, cancellationToken);
        });
        var body = await resp.Content.ReadAsStringAsync(cancellationToken);
        Check(resp, () => body);
        return new PutObjectResult
        {
            ETag = resp.Headers.ETag?.Tag,
            VersionId = Header(resp, "x-oss-version-id")
        };
    }

    /// <summary>
    /// Bucket and key go into the URL unchecked; the Aliyun SDK instead rejects an invalid bucket
    /// name with ArgumentException before sending.
    /// </summary>
    private HttpRequestMessage NewRequest(HttpMethod method, string bucket, string key)
    {
        var path = string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
        var req = new HttpRequestMessage(method, $"{_endpoint.TrimEnd('/')}/{bucket}/{path}");
        if (!string.IsNullOrEmpty(_securityToken))
        {
            req.Headers.TryAddWithoutValidation("x-oss-security-token", _securityToken);
        }
        return req;
    }

    /// Sends, trying again up to MaxErrorRetry times when the server cannot be reached.
    private async Task<HttpResponseMessage> SendAsync(Func<Task<HttpResponseMessage>> send)
    {
        for (var i = 0; ; i++)
        {
            try
            {
                return await send();
            }
            catch (HttpRequestException) when (i < _configuration.MaxErrorRetry)
            {
            }
        }
    }

    /// Throws OssException unless the status is a success, with Code/Message/RequestId from the XML error body when given.
    private static void Check(HttpResponseMessage resp, Func<string> readBody)
    {
        if (resp.IsSuccessStatusCode)
        {
            return;
        }
        using (resp)
        {
            var body = readBody();
            var status = resp.StatusCode;
            throw new OssException(Field(body, "Message") ?? $"{(int)status} {resp.ReasonPhrase}")
            {
                ErrorCode = Field(body, "Code") ?? (status == HttpStatusCode.NotFound ? "NoSuchKey" : status.ToString()),
                RequestId = Header(resp, "x-oss-request-id") ?? Field(body, "RequestId")
            };
        }
    }

    private static string? Field(string body, string name)
    {
        var m = Regex.Match(body, $"<{name}>([^<]*)</{name}>");
        return m.Success ? m.Groups[1].Value : null;
    }

    private static string? Header(HttpResponseMessage resp, string name) =>
        resp.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;
}

public class GetObjectRequest(string bucketName, string key)
{
    public string BucketName { get; } = bucketName;
    public string Key { get; } = key;
    public IList<string> NonmatchingETagConstraints { get; } = new List<string>();
}

public class PutObjectRequest(string bucketName, string key, Stream content, ObjectMetadata? metadata)
{
    public string BucketName { get; } = bucketName;
    public string Key { get; } = key;
    public Stream Content { get; } = content;
    public ObjectMetadata? Metadata { get; } = metadata;
}

public class ObjectMetadata
{
    public string? ETag { get; set; }
    public IDictionary<string, string> UserMetadata { get; } = new Dictionary<string, string>();
}

/// Holds the open response; disposing it closes the content.
public class OssObject : IDisposable
{
    private readonly HttpResponseMessage _response;

    internal OssObject(HttpResponseMessage response)
    {
        _response = response;
        Content = response.Content.ReadAsStream();
        Metadata = new ObjectMetadata { ETag = response.Headers.ETag?.Tag };
    }

    public Stream Content { get; }
    public ObjectMetadata Metadata { get; }

    public void Dispose() => _response.Dispose();
}

public class PutObjectResult
{
    public string? ETag { get; set; }
    public string? VersionId { get; set; }
}
