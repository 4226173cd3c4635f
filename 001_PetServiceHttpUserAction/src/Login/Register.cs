using System.Text.Json.Serialization;

namespace PetService.Http.Login
{
    /// <summary>
    /// 注册账号
    /// </summary>
    public static class Register
    {
        public static Task<HttpBaseResponse<Response>> RequestAsync(Request request)
        {
            // Request is sent as the body as is. Its JSON keys come from the JsonPropertyName
            // attributes.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.RegisterAPI, request, null);
        }

        public class Request
        {
            [JsonPropertyName("username")]
            public string UserName { get; set; }

            [JsonPropertyName("password")]
            public string Password { get; set; }

            [JsonPropertyName("email")]
            public string Email { get; set; }

            [JsonPropertyName("phone")]
            public string Phone { get; set; }

            [JsonPropertyName("country_code")]
            public string CountryCode { get; set; }

            [JsonPropertyName("phone_verify_code")]
            public string PhoneVerifyCode { get; set; }

            [JsonPropertyName("invitation_code")]
            public string InvitationCode { get; set; }

            [JsonPropertyName("distribution_source")]
            public string DistributionSource { get; set; }

            /// <summary>
            /// IsAudit is false unless the caller sets it.
            /// </summary>
            [JsonPropertyName("is_audit")]
            public bool IsAudit { get; set; }
        }
    }

    /// <summary>
    /// 注册前检查用户名/手机号是否已被占用，占用时 ErrorCode 非 0
    /// </summary>
    public static class UserChecker
    {
        /// <summary>
        /// Inside UserChecker, Response means the empty nested class and not the login Response.
        /// Only the ErrorCode of the result carries the answer.
        /// </summary>
        public static Task<HttpBaseResponse<Response>> CheckUserName(string username)
        {
            return HttpManager.Instance.GetAsync<Response>(LoginHttpUrl.CheckUserNameAPI, new { username }, null);
        }

        public static Task<HttpBaseResponse<Response>> CheckPhone(string phone)
        {
            return HttpManager.Instance.GetAsync<Response>(LoginHttpUrl.CheckPhoneAPI, new { phone }, null);
        }

        /// <summary>
        /// The empty class shadows PetService.Http.Login.Response inside this class.
        /// </summary>
        public class Response
        {
        }
    }
}
