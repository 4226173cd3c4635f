using System.Text.Json.Serialization;

namespace PetService.Http.Data
{
    /// <summary>
    /// 对话链路各环节的打点，发往数据服务
    /// </summary>
    public static class ApiDataReqeuest
    {
        /// <summary>
        /// Sent through StatisticsHttpManager, so this path is relative to that manager's address,
        /// not HttpManager's.
        /// </summary>
        public const string PostDataAPI = "/api/v1/data/chat_event";

        public static void PostData(string eventName, string contextId, string msg = null)
        {
            _ = StatisticsHttpManager.Instance.PostAsync<object>(PostDataAPI, new { @event = eventName, context_id = contextId, msg, time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, null);
        }
    }

    public static class ApiDataEvents
    {
        /// <summary>
        /// The values are sent literally, so changing one changes the event name the server
        /// receives.
        /// </summary>
        public const string RECORD_START = "record_start";
        public const string RECORD_START_SUCCESS = "record_start_success";
        public const string RECORD_START_FAILURE = "record_start_failure";
        public const string RECORD_FAILURE = "record_failure";
        public const string RECORD_END = "record_end";
        public const string RECORD_TO_WAVE = "record_to_wave";
        public const string SEND_MESSAGE_START = "send_message_start";
        public const string SEND_MESSAGE_END = "send_message_end";
        public const string SEND_MESSAGE_FAILURE = "send_message_failure";
        public const string RECIVE_MESSAGE = "recive_message";
        public const string PLAY_WAVE = "play_wave";
        public const string PLAY_WAVE_FAILURE = "play_wave_failure";
    }

    /// <summary>
    /// 网页端发送消息的结果
    /// </summary>
    public class SendVolcMsgResult
    {
        /// <summary>
        /// These keys are camelCase, unlike the snake_case keys elsewhere, and are matched exactly.
        /// </summary>
        [JsonPropertyName("clientMsgId")]
        public string ClientMsgId { get; set; }

        [JsonPropertyName("success")]
        public bool Success { get; set; }

        [JsonPropertyName("errorMsg")]
        public string ErrorMsg { get; set; }
    }
}
