/*
 * Adapts the TOS SDK to the app's ITosClient interface and returns the shared GetObjectOutput and
 * PutObjectOutput wrappers. Server exceptions from both calls are rethrown as TosException. An
 * HTTP 304 is reported as the error code "NotModified", so callers can tell an unchanged object
 * apart from a failure.
 */
namespace PetDesktopApp.Helper.Tos;

internal class VolcTosClient : ITosClient
{
    private TOS.ITosClient _client;

    public VolcTosClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
        string region, int timeout)
    {
        // The one timeout value is used for the connection, request and socket timeouts alike.
        _client = TOS.TosClientBuilder.Builder()
            .SetAk(accessKeyId)
            .SetSk(accessKeySecret)
            .SetSecurityToken(securityToken)
            .SetEndpoint(endpoint)
            .SetRegion(region)
            .SetConnectionTimeout(timeout)
            .SetRequestTimeout(timeout)
            .SetSocketTimeout(timeout)
            .Build();
    }

    public GetObjectOutput GetObject(string bucketName, string key, string? eTag= null)
    {
        try
        {
            var getObjectRequest = new TOS.Model.GetObjectInput()
                {
                    Bucket = bucketName,
                    Key = key
                };
            if (!string.IsNullOrEmpty(eTag))
            {
                // With IfNoneMatch set, the server answers 304 when the object's ETag still equals
                // eTag, and that status surfaces below as the "NotModified" code.
                getObjectRequest.IfNoneMatch = eTag;
            }
            // The SDK response is handed to the wrapper undisposed, and disposing the wrapper
            // releases it.
            return new GetObjectOutput(_client.GetObject(getObjectRequest),
                obj => (obj as TOS.Model.GetObjectOutput).Content,
                obj => (obj as TOS.Model.GetObjectOutput).ETag);
        }
        catch (TOS.Error.TosServerException ex)
        {
            throw new TosException(ex.Message, ex,
                e =>
                {
                    var tosException = e as TOS.Error.TosServerException;
                    // For example, a conditional get whose ETag matches gets status 304, so
                    // ErrorCode yields "NotModified" instead of the SDK's Code.
                    if (tosException.StatusCode == 304)
                    {
                        return "NotModified";
                    }
                    return tosException.Code;
                },
                e => (e as TOS.Error.TosServerException).RequestID);
        }
    }

    public async Task<PutObjectOutput> PutObjectAsync(string bucket, string objKet, Stream contentStream,
        CancellationToken cancellationToken, Dictionary<string, string>? meta = null)
    {
        try
        {
            TOS.Model.PutObjectInput input = new TOS.Model.PutObjectInput()
            {
                Bucket = bucket,
                Key = objKet,
                Content = contentStream,
                Meta = meta
            };
            // Only TosServerException is wrapped. Other exceptions thrown by the SDK call
            // propagate unchanged.
            var resp = await _client.PutObjectAsync(input, cancellationToken);
            return new PutObjectOutput(obj => (obj as TOS.Model.PutObjectOutput).ETag,
                obj => (obj as TOS.Model.PutObjectOutput).VersionID, resp);
        }
        catch (TOS.Error.TosServerException ex)
        {
            throw new TosException(ex.Message, ex,
                e =>
                {
                    var tosException = e as TOS.Error.TosServerException;
                    // The 304 mapping repeats the one in GetObject, so both calls report ErrorCode
                    // the same way.
                    if (tosException.StatusCode == 304)
                    {
                        return "NotModified";
                    }

                    return tosException.Code;
                },
                e => (e as TOS.Error.TosServerException).RequestID);
        }
    }
}
