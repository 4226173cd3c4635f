using System.Text.Json.Serialization;

namespace PetService.Http.UnreadStatus
{
    public static class UnreadStatusHttpUrl
    {
        public const string GetUnreadStatusAPI = "/api/v1/user/unread_status";
    }

    /// <summary>
    /// 角色、任务的小红点
    /// </summary>
    public static class UnreadStatusRequest
    {
        /// <summary>
        /// GET with no parameters.
        /// </summary>
        public static Task<HttpBaseResponse<UnreadStatus>> GetUnreadStatusAsync()
        {
            return HttpManager.Instance.GetAsync<UnreadStatus>(UnreadStatusHttpUrl.GetUnreadStatusAPI, null, null);
        }
    }

    public class UnreadStatus
    {
        /// <summary>
        /// Non-nullable. A missing key reads as false, the same as "no red dot".
        /// </summary>
        [JsonPropertyName("character_flag")]
        public bool CharacterFlag { get; set; }

        [JsonPropertyName("task_flag")]
        public bool TaskFlag { get; set; }
    }
}
