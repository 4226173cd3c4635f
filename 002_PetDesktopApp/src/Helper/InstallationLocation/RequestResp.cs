using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.InstallationLocation;

/// <summary>
/// 返回给网页的结果: code 0 成功, -1 失败
/// </summary>
public class RequestResp<T>
{
    /// <summary>
    /// Data stays default(T) until it is set, but it is serialized as "data" anyway.
    /// </summary>
    public RequestResp(int code)
    {
        Code = code;
    }

    [JsonPropertyName("code")]
    public int Code { get; set; }

    [JsonPropertyName("data")]
    public T Data { get; set; }
}
