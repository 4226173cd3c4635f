/*
 * Adapts the Aliyun OSS SDK to the app's ITosClient interface, so callers can fetch and upload
 * objects without touching SDK types. Each result is wrapped in GetObjectOutput or PutObjectOutput
 * together with lambdas that cast the SDK object back and read its content, ETag or version id on
 * demand.
 */
namespace PetDesktopApp.Helper.Tos;

internal class AliTosClient : ITosClient
{
    private Aliyun.OSS.OssClient _client;

    public AliTosClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
        string region, int timeout)
    {
        // Setting MaxErrorRetry to 0 turns off the SDK's own retries, which leaves retrying to the
        // caller's retry loop.
        var configuration = new Aliyun.OSS.Common.ClientConfiguration()
        {
            MaxErrorRetry = 0,
        };
        _client = new Aliyun.OSS.OssClient(endpoint, accessKeyId, accessKeySecret, securityToken, configuration);
        _client.SetRegion(region);
    }

    public GetObjectOutput GetObject(string bucketName, string key, string? eTag = null)
    {
        try
        {
            var req = new Aliyun.OSS.GetObjectRequest(bucketName, key);
            if (!string.IsNullOrEmpty(eTag))
            {
                // A non-empty eTag becomes a "not matching" constraint, so the object is returned
                // only when its current ETag differs from it.
                req.NonmatchingETagConstraints.Add(eTag);
            }
            return new GetObjectOutput(_client.GetObject(req),
                obj => (obj as Aliyun.OSS.OssObject).Content,
                obj => (obj as Aliyun.OSS.OssObject).Metadata.ETag
            );
        }
        catch (Aliyun.OSS.Common.OssException ex)
        {
            // Server errors are rethrown as TosException, whose ErrorCode and RequestID read the
            // matching OssException fields.
            throw new TosException(ex.Message, ex,e=>(e as Aliyun.OSS.Common.OssException).ErrorCode,e=>(e as Aliyun.OSS.Common.OssException).RequestId);
        }
    }

    public async Task<PutObjectOutput> PutObjectAsync(string bucket, string objKet, Stream contentStream,
        CancellationToken cancellationToken, Dictionary<string, string>? meta = null)
    {
        Aliyun.OSS.ObjectMetadata? metadata = null;
        // metadata stays null when no meta dictionary is given; otherwise each pair becomes a user
        // metadata entry.
        if (meta != null)
        {
            metadata = new Aliyun.OSS.ObjectMetadata();
            foreach (var kv in meta)
            {
                metadata.UserMetadata.Add(kv.Key, kv.Value);
            }
        }

        // Failures of the upload are not caught here, so they leave as SDK exceptions rather than
        // as TosException.
        var req = new Aliyun.OSS.PutObjectRequest(bucket, objKet, contentStream, metadata);
        var resp = await _client.PutObjectAsync(req, cancellationToken);
        return new PutObjectOutput(obj => (obj as Aliyun.OSS.PutObjectResult).ETag,
            obj => (obj as Aliyun.OSS.PutObjectResult).VersionId, resp);
    }
}
