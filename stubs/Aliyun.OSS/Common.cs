// Stand-in for the Aliyun.OSS package: client settings and the error of a failed request.
namespace Aliyun.OSS.Common;

public class ClientConfiguration
{
    /// How often a request that failed to reach the server is tried again.
    public int MaxErrorRetry { get; set; } = 3;
}

public class OssException(string message) : Exception(message)
{
    public string ErrorCode { get; init; }
    public string? RequestId { get; init; }
}
