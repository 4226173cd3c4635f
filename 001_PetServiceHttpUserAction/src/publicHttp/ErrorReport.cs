namespace PetService.Http.publicHttp
{
    /// <summary>
    /// 上报客户端错误信息
    /// </summary>
    public static class ErrorReport
    {
        public const string ReportErrorAPI = "/api/v1/public/error_report";

        /// <summary>
        /// The reply is not read. The returned task only reports completion or failure.
        /// </summary>
        public static Task ReportErrorAsync(string content)
        {
            return HttpManager.Instance.PostAsync<object>(ReportErrorAPI, new { content }, null);
        }
    }
}
