namespace PetService.Http.Login
{
    /// <summary>
    /// 登录与用户接口路径
    /// </summary>
    public static class LoginHttpUrl
    {
        public const string LoginByPhoneCodeAPI = "/api/v1/user/login/phone_code";
        public const string LoginByEmailCodeAPI = "/api/v1/user/login/email_code";
        /// <summary>
        /// LoginByPhone, LoginByEmail and LoginByName all post to this one path. They differ only
        /// in whether the body carries phone, email or username.
        /// </summary>
        public const string LoginByPasswordAPI = "/api/v1/user/login/password";
        /// <summary>
        /// Unlike the other login paths, this one is under /api/callback and not /api/v1.
        /// </summary>
        public const string ThridPlatformLoginAPI = "/api/callback/third_platform_login";
        public const string GardeLorLoginAPI = "/api/v1/user/login/gardelor";
        public const string SydavikLoginAPI = "/api/v1/user/login/sydavik";
        public const string GetInvitationAPI = "/api/v1/user/invitation";
        public const string GetLoginPicAPI = "/api/v1/login/picture";
        public const string GoogleLoginAPI = "/api/v1/oauth/google";
        public const string QQOrWXLoginAPI = "/api/v1/oauth/login";
        public const string QQOrWXBindAPI = "/api/v1/oauth/bind";
        public const string SendPhoneCodeAPI = "/api/v1/verify_code/phone";
        public const string SendEmailCodeAPI = "/api/v1/verify_code/email";
        /// <summary>
        /// The /user/ variants send no phone or email. The code goes to the phone or email already
        /// bound to the current user.
        /// </summary>
        public const string SendUserPhoneCodeAPI = "/api/v1/user/verify_code/phone";
        public const string SendUserEmailCodeAPI = "/api/v1/user/verify_code/email";
        public const string RegisterAPI = "/api/v1/user/register";
        public const string CheckUserNameAPI = "/api/v1/user/check/username";
        public const string CheckPhoneAPI = "/api/v1/user/check/phone";
        public const string LogoutAPI = "/api/v1/user/logout";
        public const string AccountDeletionAPI = "/api/v1/user/deletion";
        public const string GetUserInfoAPI = "/api/v1/user/info";
        public const string UpdateCharacterLanguageAPI = "/api/v1/user/character_language";
    }
}
