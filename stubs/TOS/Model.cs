// Stand-in for the TOS (Volcengine object storage) package: request and result types.
namespace TOS.Model;

public class GetObjectInput
{
    public string Bucket { get; set; }
    public string Key { get; set; }
    public string? IfNoneMatch { get; set; }
}

/// Holds the open response; disposing it closes the content.
public class GetObjectOutput : IDisposable
{
    private readonly HttpResponseMessage _response;

    internal GetObjectOutput(HttpResponseMessage response)
    {
        _response = response;
        Content = response.Content.ReadAsStream();
        ETag = response.Headers.ETag?.Tag;
    }

    public Stream Content { get; }
    public string? ETag { get; }

    public void Dispose() => _response.Dispose();
}

public class PutObjectInput
{
    public string Bucket { get; set; }
    public string Key { get; set; }
    public Stream Content { get; set; }
    public Dictionary<string, string>? Meta { get; set; }
}

public class PutObjectOutput
{
    public string? ETag { get; set; }
    public string? VersionID { get; set; }
}
