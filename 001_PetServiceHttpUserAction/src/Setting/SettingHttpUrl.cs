namespace PetService.Http.Setting
{
    /// <summary>
    /// 账号设置接口路径
    /// </summary>
    public static class SettingHttpUrl
    {
        /// <summary>
        /// Request paths under /api/v1. Each is used as given, so editing one moves every caller to
        /// another endpoint.
        /// </summary>
        public const string RedeemCodeAPI = "/api/v1/user/redeem_code";
        public const string VerifyPhoneCodeAPI = "/api/v1/verify/phone_code";
        public const string VerifyEmailCodeAPI = "/api/v1/verify/email_code";
        public const string VerifyUserPhoneCodeAPI = "/api/v1/user/verify/phone_code";
        public const string VerifyUserEmailCodeAPI = "/api/v1/user/verify/email_code";
        public const string VerifyUserPasswordAPI = "/api/v1/user/verify/password";
        public const string VerifyUserPrivacyPasswordAPI = "/api/v1/user/verify/privacy_password";
        public const string ForgetPasswordAPI = "/api/v1/user/password/forget";
        public const string UpdatePasswordAPI = "/api/v1/user/password";
        public const string UpdatePrivacyPasswordAPI = "/api/v1/user/privacy_password";
        public const string UpdateUserInfoAPI = "/api/v1/user/info/update";
        public const string UpdatePhoneAPI = "/api/v1/user/phone";
        public const string UpdateEmailAPI = "/api/v1/user/email";
        public const string UnbindQQOrWXAPI = "/api/v1/oauth/unbind";
        public const string AccountDeleteByConditionsAPI = "/api/v1/user/delete_by_conditions";
        public const string LanguageListAPI = "/api/v1/setting/character_language";
        public const string ClaimTimeLimitedPackageAPI = "/api/v1/activity/time_limited_package/claim";
        public const string ClaimActivityRewardAPI = "/api/v1/activity/reward/claim";
    }
}
