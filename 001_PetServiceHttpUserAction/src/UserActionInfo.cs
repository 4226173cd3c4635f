using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace PetService.Http.UserAction
{
    /// <summary>
    /// 上报行为
    /// </summary>
    public class UserActionInfo
    {
        public static async Task<HttpBaseResponse<GetActionConfigResponse>> GetActionConfig()
        {
            return await HttpManager.Instance.GetAsync<GetActionConfigResponse>(UserActionHttpUrl.GetActionConfigAPI, null, null);
        }

        /// <summary>
        /// actiontype and actiontypevalue are sent as given. They are not checked against the list
        /// GetActionConfig returns, so the caller must keep them consistent.
        /// </summary>
        public static async Task<HttpBaseResponse<ReportUserActionResponse>> ReportUserAction(string actiontype, int actiontypevalue, string charaterid, object actioncontent, int actiontime)
        {
            var body=new ReportUserActionRequest();
            body.ActionType = actiontype;
            body.ActionTypeValue = actiontypevalue;
            body.CharaterId = charaterid;
            body.ActionContent = actioncontent;
            body.ActionTime = actiontime;
            return await HttpManager.Instance.PostAsync<ReportUserActionResponse>(UserActionHttpUrl.ReportUserActionAPI,body, null);
        }
    }

    /// <summary>
    /// 行为配置回复
    /// </summary>
    public class GetActionConfigResponse
    {
        [JsonPropertyName("actions")]
        public GetActionConfigList[] Actions { get; set; }
    }

    /// <summary>
    /// 行为列表
    /// </summary>
    public class GetActionConfigList
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// If "value" is absent from the JSON, this stays 0.
        /// </summary>
        [JsonPropertyName("value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// 发送行为请求
    /// </summary>
    public class ReportUserActionRequest
    {
        [JsonPropertyName("action_type")]
        public string ActionType { get; set; }

        [JsonPropertyName("action_type_value")]
        public int ActionTypeValue { get; set; }
        /// <summary>
        /// The wire key is spelled "character_id" even though the member is CharaterId; the member
        /// can be renamed, but the key must stay as the server expects.
        /// </summary>
        [JsonPropertyName("character_id")]
        public string CharaterId { get; set; }

        [JsonPropertyName("action_content")]
        public object ActionContent;

        [JsonPropertyName("action_time")]
        public int ActionTime { get; set; }
    }

    /// <summary>
    /// 发送行为回复
    /// </summary>
    public class ReportUserActionResponse
    {
    }
}
