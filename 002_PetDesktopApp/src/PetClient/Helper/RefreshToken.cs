using System.Text.Json.Serialization;
using System.Threading.Tasks;
using PetService.Http;

namespace PetClient.Helper
{
    /// <summary>
    /// 用保存的 refresh token 换取新的 access token
    /// </summary>
    public class RefreshToken
    {
        public const string RefreshTokenAPI = "/api/v1/user/refresh_token";

        public static async Task<HttpBaseResponse<Response>> Refresh(int type)
        {
            var body = new Request();
            body.RefreshToken = AuthorizeManager.Instance.RefreshToken;
            body.Type = type;
            return await HttpManager.Instance.PostAsync<Response>(RefreshTokenAPI, body, null);
        }

        public class Request
        {
            [JsonPropertyName("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonPropertyName("type")]
            public int Type { get; set; }
        }

        public class Response
        {
            [JsonPropertyName("access_token")]
            public string AccessToken { get; set; }

            [JsonPropertyName("refresh_token")]
            public string RefreshToken { get; set; }
        }
    }
}
