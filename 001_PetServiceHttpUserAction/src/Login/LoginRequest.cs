using System.Text.Json.Serialization;

namespace PetService.Http.Login
{
    /// <summary>
    /// 登录: 验证码、密码、三方平台、邀请码、登录图
    /// </summary>
    public static class LoginRequest
    {
        public static Task<HttpBaseResponse<Response>> LoginByPhoneCode(string invitationCode, string phone, string verifyCode, string distributionSource)
        {
            // Body members are written in snake_case to match the JsonPropertyName keys used by
            // the typed requests and responses.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.LoginByPhoneCodeAPI, new { invitation_code = invitationCode, phone, verify_code = verifyCode, distribution_source = distributionSource }, null);
        }

        public static Task<HttpBaseResponse<Response>> LoginByEmailCode(string invitationCode, string email, string verifyCode, string distributionSource)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.LoginByEmailCodeAPI, new { invitation_code = invitationCode, email, verify_code = verifyCode, distribution_source = distributionSource }, null);
        }

        /// <summary>
        /// password 是 MD5 后的密码
        /// </summary>
        public static Task<HttpBaseResponse<Response>> LoginByPhone(string phone, string password)
        {
            // The body holds only phone. That is the only thing that separates this call from
            // LoginByEmail and LoginByName on the same path.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.LoginByPasswordAPI, new { phone, password }, null);
        }

        public static Task<HttpBaseResponse<Response>> LoginByEmail(string email, string password)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.LoginByPasswordAPI, new { email, password }, null);
        }

        public static Task<HttpBaseResponse<Response>> LoginByName(string username, string password)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.LoginByPasswordAPI, new { username, password }, null);
        }

        public static Task<HttpBaseResponse<Response>> ThridPlatformLogin(int platform, string platformUserId, string name)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.ThridPlatformLoginAPI, new { platform, platform_user_id = platformUserId, name }, null);
        }

        public static Task<HttpBaseResponse<Response>> GardeLorLogin(GardeLorInfo info)
        {
            // A null info throws NullReferenceException here, before any request is made.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.GardeLorLoginAPI, new { gardelor_token = info.GardeLorToken, gardelor_user_id = info.GardeLorUserId }, null);
        }

        public static Task<HttpBaseResponse<Response>> SydavikLogin(string token)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.SydavikLoginAPI, new { token }, null);
        }

        public static Task<HttpBaseResponse<InvitationResponse>> GetInvitation()
        {
            return HttpManager.Instance.GetAsync<InvitationResponse>(LoginHttpUrl.GetInvitationAPI, null, null);
        }

        public static Task<HttpBaseResponse<LoginPicResponse>> GetLoginPicAsync()
        {
            return HttpManager.Instance.GetAsync<LoginPicResponse>(LoginHttpUrl.GetLoginPicAPI, null, null);
        }
    }

    /// <summary>
    /// 登录回复
    /// </summary>
    public class Response
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonPropertyName("is_register")]
        public bool IsRegister { get; set; }

        [JsonPropertyName("user_id")]
        public long UserId { get; set; }
    }

    public class InvitationResponse
    {
        [JsonPropertyName("invitation_code")]
        public string InvitationCode { get; set; }
    }

    /// <summary>
    /// 登录页图片，End_Time 格式 yyyy-MM-dd HH:mm:ss
    /// </summary>
    public class LoginPicResponse
    {
        /// <summary>
        /// End_Time is kept as a string, so callers must parse it with the format given above.
        /// </summary>
        [JsonPropertyName("end_time")]
        public string End_Time { get; set; }

        [JsonPropertyName("image_url")]
        public string Image_url { get; set; }

        /// <summary>
        /// Image_url_ja and Image_url_en are per-language variants of Image_url. Each stays null if
        /// the response omits its key.
        /// </summary>
        [JsonPropertyName("image_url_ja")]
        public string Image_url_ja { get; set; }

        [JsonPropertyName("image_url_en")]
        public string Image_url_en { get; set; }
    }

    /// <summary>
    /// 军团账号登录态(由插件的 JSON 反序列化)
    /// </summary>
    public class GardeLorInfo
    {
        /// <summary>
        /// There is no JsonPropertyName here, so the plugin JSON must use these exact property
        /// names; default System.Text.Json matching is case-sensitive.
        /// </summary>
        public string GardeLorToken { get; set; }
        public string GardeLorUserId { get; set; }
    }

    /// <summary>
    /// Member order fixes the values Username 0, Phone 1, Email 2. Reordering changes them wherever
    /// they are stored as numbers.
    /// </summary>
    public enum LoginUsernameType
    {
        Username,
        Phone,
        Email
    }
}
