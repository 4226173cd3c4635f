namespace PetDesktopApp.Helper.OAuth
{
    /// <summary>
    /// On failure only ErrorMsg is set and the other four stay null. On success ErrorMsg stays
    /// null.
    /// </summary>
    public class OAuthResult
    {
        /// <summary>
        /// 错误信息原因
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 身份认证接口请求的参数，应该和返回的一致
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// 身份验证授权码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 身份认证接口请求的参数，应该和返回的一致
        /// </summary>
        public string CodeVerifier { get; set; }
        /// <summary>
        /// 身份认证接口请求的参数，应该和认证接口返回的一致
        /// </summary>
        public string RedirectUri { get; set; }

    }
}
