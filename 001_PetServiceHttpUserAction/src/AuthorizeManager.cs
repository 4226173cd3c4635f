namespace PetService.Http
{
    /// <summary>
    /// 鉴权与公共请求头
    /// </summary>
    public class AuthorizeManager
    {
        /// <summary>
        /// HttpManager reads Instance on every request, so replacing it affects all later requests.
        /// </summary>
        public static AuthorizeManager Instance { get; set; } = new AuthorizeManager();

        public string AppChannel { get; set; }
        public string AppVersion { get; set; }
        public string Area { get; set; }
        public string DeviceId { get; set; }
        public string ExtPlatformSource { get; set; }
        public string GardeLorUserID { get; set; }
        public string IM_APPID { get; set; }
        public string Lan { get; set; }
        public string PlatformSource { get; set; }
        public string ProductType { get; set; }
        public string ROUTE { get; set; }
        public string SydavikUserID { get; set; }
        public string WebId { get; set; }

        /// <summary>
        /// Read by HttpManager on each request; it is only set through SaveToken.
        /// </summary>
        internal string Authorization { get; private set; }
        public string RefreshToken { get; private set; }

        public void SaveToken(string tokenType, string token)
        {
            // A null or empty token clears the header. Otherwise "Bearer" and "abc" give "Bearer
            // abc". A null tokenType gives " abc" with a leading space.
            Authorization = string.IsNullOrEmpty(token) ? null : $"{tokenType} {token}";
        }

        public void SaveRefreshToken(string refreshToken)
        {
            // This is only stored; the shown request code never sends it.
            RefreshToken = refreshToken;
        }

        public Dictionary<string, string> GetCommonHeader()
        {
            // A new dictionary is built on each call. Unset values become empty strings, so every
            // header is always sent, never left out.
            return new Dictionary<string, string>
            {
                ["app_channel"] = AppChannel ?? "",
                ["app_version"] = AppVersion ?? "",
                ["area"] = Area ?? "",
                ["device_id"] = DeviceId ?? "",
                ["ext_platform_source"] = ExtPlatformSource ?? "",
                ["gardelor_user_id"] = GardeLorUserID ?? "",
                ["im_appid"] = IM_APPID ?? "",
                ["lan"] = Lan ?? "",
                ["platform_source"] = PlatformSource ?? "",
                ["product_type"] = ProductType ?? "",
                ["route"] = ROUTE ?? "",
                ["sydavik_user_id"] = SydavikUserID ?? "",
                ["web_id"] = WebId ?? "",
            };
        }
    }
}
