using System.Text.Json.Serialization;
using PetService.Http.Activity;

namespace PetService.Http.Setting
{
    /// <summary>
    /// 兑换码兑换
    /// </summary>
    public static class RedeemCodeRequest
    {
        /// <summary>
        /// The code is sent as {"code": ...} through Request's attribute. NullResponse means no
        /// data is read back.
        /// </summary>
        public static Task<HttpBaseResponse<NullResponse>> Redeem(string code)
        {
            return HttpManager.Instance.PostAsync<NullResponse>(SettingHttpUrl.RedeemCodeAPI, new Request { Code = code }, null);
        }

        public class Request
        {
            [JsonPropertyName("code")]
            public string Code { get; set; }
        }
    }
}
