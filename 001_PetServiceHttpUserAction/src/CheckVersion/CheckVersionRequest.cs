using System.Text.Json.Serialization;

namespace PetService.Http.CheckVersion
{
    /// <summary>
    /// 版本接口路径
    /// </summary>
    public static class CheckVersionHttpUrl
    {
        public const string GetClientVersionAPI = "/api/v1/client/version";
        public const string GetApiVersionAPI = "/api/v1/version";
    }

    /// <summary>
    /// 客户端最新版本与服务连通性
    /// </summary>
    public static class CheckVersionRequest
    {
        public static Task<HttpBaseResponse<VersionInfo>> GetClientVersion()
        {
            return HttpManager.Instance.GetAsync<VersionInfo>(CheckVersionHttpUrl.GetClientVersionAPI, null, null);
        }

        /// <summary>
        /// 服务可达且回复成功时为 true，否则带上错误信息
        /// </summary>
        public static async Task<(bool, string)> GetApiVersion()
        {
            // The reply data is not used, so it is read as object; only the code matters.
            var res = await HttpManager.Instance.GetAsync<object>(CheckVersionHttpUrl.GetApiVersionAPI, null, null);
            // The message is always "code:msg". A timeout gives "10060:" followed by the exception
            // message, since SocketError.TimedOut is 10060.
            return (res.ErrorCode == 0, $"{res.ErrorCode}:{res.ErrorMessage}");
        }
    }

    public class VersionInfo
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("cover_img")]
        public string CoverImg { get; set; }

        [JsonPropertyName("download_url")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 安装包的 MD5
        /// </summary>
        [JsonPropertyName("md5_sign")]
        public string Md5Sign { get; set; }

        /// <summary>
        /// Both flags read as false when absent.
        /// </summary>
        [JsonPropertyName("is_force_install")]
        public bool IsForceInstall { get; set; }

        [JsonPropertyName("is_auto_install")]
        public bool IsAutoInstall { get; set; }
    }
}
