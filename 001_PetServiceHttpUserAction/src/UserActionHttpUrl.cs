namespace PetService.Http.UserAction
{
    /// <summary>
    /// 用户行为接口路径
    /// </summary>
    public static class UserActionHttpUrl
    {
        /// <summary>
        /// Paths for fetching the action config and reporting actions.
        /// </summary>
        public const string GetActionConfigAPI = "/api/v1/user/action/config";
        public const string ReportUserActionAPI = "/api/v1/user/action/report";
    }
}
