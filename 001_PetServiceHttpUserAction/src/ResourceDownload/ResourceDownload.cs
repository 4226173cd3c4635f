using System.Text.Json.Serialization;

namespace PetService.Http.ResourceDownload
{
    public static class ResourceDownloadHttpUrl
    {
        public const string GIFResourceAPI = "/api/v1/resource/gif";
    }

    /// <summary>
    /// 道具动效资源包
    /// </summary>
    public static class ResourceDownload
    {
        public static Task<HttpBaseResponse<GIFResourceInfo>> GIFResource()
        {
            return HttpManager.Instance.GetAsync<GIFResourceInfo>(ResourceDownloadHttpUrl.GIFResourceAPI, null, null);
        }
    }

    public class GIFResourceInfo
    {
        /// <summary>
        /// This is the MD5 of the package at GIFURL, for checking a downloaded copy against.
        /// </summary>
        [JsonPropertyName("gif_md5")]
        public string GIFMD5 { get; set; }

        [JsonPropertyName("gif_url")]
        public string GIFURL { get; set; }
    }
}
