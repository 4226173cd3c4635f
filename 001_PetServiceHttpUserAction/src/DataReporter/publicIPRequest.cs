using System.Text.Json.Serialization;

namespace PetService.Http.DataReporter
{
    /// <summary>
    /// 查询本机公网 IP
    /// </summary>
    public static class publicIPRequest
    {
        public const string GetPublicIPAPI = "/api/v1/public/ip";

        /// <summary>
        /// 失败时为 null
        /// </summary>
        public static async Task<string> GetPublicIP()
        {
            var res = await HttpManager.Instance.GetAsync<PublicIPResponse>(GetPublicIPAPI, null, null);
            // Returns null both for a failed call and for a successful reply without data; the two
            // cannot be told apart.
            return res.ErrorCode == 0 ? res.Data?.Ip : null;
        }

        public class PublicIPResponse
        {
            [JsonPropertyName("ip")]
            public string Ip { get; set; }
        }
    }
}
