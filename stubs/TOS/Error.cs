// Stand-in for the TOS (Volcengine object storage) package: the error of a failed request.
namespace TOS.Error;

public class TosServerException(string message) : Exception(message)
{
    public int StatusCode { get; init; }
    public string Code { get; init; }
    public string? RequestID { get; init; }
}
