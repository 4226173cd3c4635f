using System.Text.Json.Serialization;

namespace PetService.Http.Setting
{
    /// <summary>
    /// 校验验证码/密码，成功后得到修改凭证 VerifyToken
    /// </summary>
    public static class VerifyCodeRequest
    {
        /// <summary>
        /// A successful check returns VerifyToken. It is passed as verify_token to the password,
        /// phone and email update calls.
        /// </summary>
        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyPhoneCode(string phone, string verifyCode)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyPhoneCodeAPI, new { phone, verify_code = verifyCode }, null);
        }

        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyEmailCode(string email, string verifyCode)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyEmailCodeAPI, new { email, verify_code = verifyCode }, null);
        }

        /// <summary>
        /// Only the code is sent. It pairs with SendAsyncPhoneByuser, which sent the code to the
        /// current user's bound phone.
        /// </summary>
        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyPhoneCodeByUser(string verifyCode)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyUserPhoneCodeAPI, new { verify_code = verifyCode }, null);
        }

        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyEmailCodeByUser(string verifyCode)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyUserEmailCodeAPI, new { verify_code = verifyCode }, null);
        }

        /// <summary>
        /// password 是 MD5 后的密码
        /// </summary>
        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyPasswordByUser(string password)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyUserPasswordAPI, new { password }, null);
        }

        public static Task<HttpBaseResponse<VerifyCodeResponse>> VerifyPrivacyPasswordByUser(string password)
        {
            return HttpManager.Instance.PostAsync<VerifyCodeResponse>(SettingHttpUrl.VerifyUserPrivacyPasswordAPI, new { password }, null);
        }
    }

    public class VerifyCodeResponse
    {
        [JsonPropertyName("verify_token")]
        public string VerifyToken { get; set; }
    }

    /// <summary>
    /// 设置/修改登录密码与隐私密码; password 是 MD5 后的密码
    /// </summary>
    public static class UpdatePasswordRequest
    {
        /// <summary>
        /// countryCode, phone and email are all sent as given. verifyToken comes from
        /// VerifyPhoneCode or VerifyEmailCode.
        /// </summary>
        public static Task<HttpBaseResponse<PasswordResponse>> ForgetPasswordInterface(string password, string verifyToken, string countryCode, string phone, string email)
        {
            return HttpManager.Instance.PostAsync<PasswordResponse>(SettingHttpUrl.ForgetPasswordAPI, new { password, verify_token = verifyToken, country_code = countryCode, phone, email }, null);
        }

        public static Task<HttpBaseResponse<PasswordResponse>> UpdatePasswordInterface(string password, string verifyToken)
        {
            return HttpManager.Instance.PostAsync<PasswordResponse>(SettingHttpUrl.UpdatePasswordAPI, new { password, verify_token = verifyToken }, null);
        }

        public static Task<HttpBaseResponse<PasswordResponse>> UpdatePrivacyPasswordInterface(string password, string verifyToken)
        {
            return HttpManager.Instance.PostAsync<PasswordResponse>(SettingHttpUrl.UpdatePrivacyPasswordAPI, new { password, verify_token = verifyToken }, null);
        }
    }

    public class PasswordResponse
    {
    }

    /// <summary>
    /// 修改账号信息: 用户名、性别、生日、手机、邮箱、隐私模式; 解绑三方账号
    /// </summary>
    public class UpdateAccountRequest
    {
        /// <summary>
        /// The profile updates all post one field to the same path, so changing several fields
        /// takes several calls.
        /// </summary>
        public static Task<HttpBaseResponse<UpdateResponse>> UpdateUsernameInterface(string username)
        {
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdateUserInfoAPI, new { username }, null);
        }

        public static Task<HttpBaseResponse<UpdateResponse>> UpdateUserSexInterface(int sex)
        {
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdateUserInfoAPI, new { sex }, null);
        }

        /// <summary>
        /// birthday 格式 yyyy-MM-dd
        /// </summary>
        public static Task<HttpBaseResponse<UpdateResponse>> UpdateUserBirDateInterface(string birthday)
        {
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdateUserInfoAPI, new { birthday }, null);
        }

        public static Task<HttpBaseResponse<UpdateResponse>> UpdatePrivacyModeInterface(bool privacyModeSwitch)
        {
            // This is the value read back as BaseInfo.PrivacyModeSwitch.
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdateUserInfoAPI, new { privacy_mode_switch = privacyModeSwitch }, null);
        }

        /// <summary>
        /// type: 1 QQ, 2 微信
        /// </summary>
        public static Task<HttpBaseResponse<UpdateResponse>> UnbindQQOrWXInterface(int type)
        {
            // These are the same type codes that QQOrWXLogin and QQOrWXBind use.
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UnbindQQOrWXAPI, new { type }, null);
        }

        public static Task<HttpBaseResponse<UpdateResponse>> UpdatePhoneInterface(string phone, string verifyToken, string verifyCode)
        {
            // Both a verify_token from a VerifyCodeRequest call and the verify_code for the new
            // phone are sent.
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdatePhoneAPI, new { phone, verify_token = verifyToken, verify_code = verifyCode }, null);
        }

        public static Task<HttpBaseResponse<UpdateResponse>> UpdateEmailInterface(string email, string verifyToken, string verifyCode)
        {
            // Like UpdatePhoneInterface, this needs both a verify_token and the code sent to the
            // new email.
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.UpdateEmailAPI, new { email, verify_token = verifyToken, verify_code = verifyCode }, null);
        }

        /// <summary>
        /// 换绑: 注销占用该手机号(type 1)的原账号
        /// </summary>
        public static Task<HttpBaseResponse<UpdateResponse>> AccountDeleteByConditionsInterface(string condition, int type)
        {
            // With type 1, condition is the phone number whose current owner account gets deleted.
            return HttpManager.Instance.PostAsync<UpdateResponse>(SettingHttpUrl.AccountDeleteByConditionsAPI, new { condition, type }, null);
        }

        public class UpdateResponse
        {
        }
    }
}
