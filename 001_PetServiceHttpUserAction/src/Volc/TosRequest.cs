using System.Text.Json.Serialization;

namespace PetService.Http.Volc
{
    public static class TosHttpUrl
    {
        public const string GetTosKeysAPI = "/api/v1/tos/keys";
    }

    /// <summary>
    /// 对象存储的临时密钥
    /// </summary>
    public static class TosRequest
    {
        public static Task<HttpBaseResponse<TosKeys>> GetTosKeys()
        {
            // Temporary keys. Fetch again once Duration seconds have passed.
            return HttpManager.Instance.GetAsync<TosKeys>(TosHttpUrl.GetTosKeysAPI, null, null);
        }
    }

    public class TosKeys
    {
        [JsonPropertyName("endpoint")]
        public string EndPoint { get; set; }

        [JsonPropertyName("region")]
        public string Region { get; set; }

        [JsonPropertyName("ak")]
        public string AK { get; set; }

        [JsonPropertyName("sk")]
        public string SK { get; set; }

        [JsonPropertyName("security_token")]
        public string SecurityToken { get; set; }

        [JsonPropertyName("im_storage_bucket")]
        public string IMStorageBucket { get; set; }

        /// <summary>
        /// 有效秒数
        /// </summary>
        [JsonPropertyName("duration")]
        public int Duration { get; set; }
    }
}
