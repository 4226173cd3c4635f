namespace PetService.Http.Activity
{
    /// <summary>
    /// 活动、礼包接口路径
    /// </summary>
    public static class ActivityHttpUrl
    {
        /// <summary>
        /// Paths are relative and are appended to the address given to SetServerIp. The leading
        /// slash is required because that address has its trailing slash trimmed.
        /// </summary>
        public const string GetActivityPushAPI = "/api/v1/activity/push";
        public const string ReportSiteShowAPI = "/api/v1/activity/site/show";
        public const string ReportActivityShowAPI = "/api/v1/activity/show";
        public const string GetActivityDetailAPI = "/api/v1/activity/detail";
        public const string GetActivityFreePackageAPI = "/api/v1/activity/free_package";
        public const string GetActivityPackageAPI = "/api/v1/activity/package";
        public const string GetGlobalOrderInfoAPI = "/api/v1/pay/global/order";
        public const string GetPackageByVirtualCurrencyAPI = "/api/v1/pay/virtual_currency/package";
        /// <summary>
        /// These two paths are used by GetPackageInfo, not by ActivitiesInfoRequest.
        /// </summary>
        public const string GetDiamondToCoinsPackageAPI = "/api/v1/pay/diamond_to_coins/package";
        public const string DiamondToCoinsAPI = "/api/v1/pay/diamond_to_coins";
    }
}
