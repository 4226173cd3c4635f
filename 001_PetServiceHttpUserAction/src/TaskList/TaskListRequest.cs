using System.Text.Json.Serialization;

namespace PetService.Http.TaskList
{
    /// <summary>
    /// 任务接口路径
    /// </summary>
    public static class TaskListHttpUrl
    {
        public const string GetTaskInfoAPI = "/api/v1/task/list";
        public const string TaskCheckInAPI = "/api/v1/task/check_in";
        public const string GetTaskPopupSigninAPI = "/api/v1/task/popup/signin";
        public const string FinishTaskGetCoinsAPI = "/api/v1/task/finish";
    }

    /// <summary>
    /// 任务、签到
    /// </summary>
    public static class TaskListRequest
    {
        /// <summary>
        /// GET with no parameters. Lists and items may be null when keys are absent.
        /// </summary>
        public static Task<HttpBaseResponse<TaskListResponse>> GetTaskInfo()
        {
            return HttpManager.Instance.GetAsync<TaskListResponse>(TaskListHttpUrl.GetTaskInfoAPI, null, null);
        }

        /// <summary>
        /// 今日签到
        /// </summary>
        public static Task<HttpBaseResponse<object>> GetTaskCheckIn()
        {
            // Posts with no body. The reply data is left as an untyped object.
            return HttpManager.Instance.PostAsync<object>(TaskListHttpUrl.TaskCheckInAPI, null, null);
        }

        /// <summary>
        /// 签到弹窗: 今天首次请求时弹出
        /// </summary>
        public static Task<HttpBaseResponse<TaskPopupSigninResponse>> GetTaskPopupSignin()
        {
            // TodayFirstRequest tells whether to show the popup. The server decides it.
            return HttpManager.Instance.GetAsync<TaskPopupSigninResponse>(TaskListHttpUrl.GetTaskPopupSigninAPI, null, null);
        }

        /// <summary>
        /// 领取已完成任务的逗币
        /// </summary>
        public static Task<HttpBaseResponse<object>> FinishTaskGetCoins(int userTaskId)
        {
            // Sent as {"user_task_id": ...}. The id is the user's task instance.
            return HttpManager.Instance.PostAsync<object>(TaskListHttpUrl.FinishTaskGetCoinsAPI, new { user_task_id = userTaskId }, null);
        }
    }

    public class TaskListResponse
    {
        [JsonPropertyName("task_types")]
        public List<TaskTypeInfo> TaskTypes { get; set; }
    }

    public class TaskTypeInfo
    {
        [JsonPropertyName("task_items")]
        public List<TaskItem> TaskItems { get; set; }
    }

    public class TaskItem
    {
        /// <summary>
        /// Progress is CurrentStep of TotleStep, e.g. 2 of 5.
        /// </summary>
        [JsonPropertyName("current_step")]
        public int CurrentStep { get; set; }

        /// <summary>
        /// The JSON key is spelled "totle_step" and must match the server exactly.
        /// </summary>
        [JsonPropertyName("totle_step")]
        public int TotleStep { get; set; }
    }

    public class TaskPopupSigninResponse
    {
        [JsonPropertyName("today_first_request")]
        public bool? TodayFirstRequest { get; set; }

        [JsonPropertyName("goods")]
        public List<SigninGoods> Goods { get; set; }
    }

    /// <summary>
    /// 每日签到奖励
    /// </summary>
    public class SigninGoods
    {
        /// <summary>
        /// All fields are nullable and stay null when the server omits them.
        /// </summary>
        [JsonPropertyName("day")]
        public int? Day { get; set; }

        [JsonPropertyName("count")]
        public int? Count { get; set; }

        /// <summary>
        /// 当天是否已签
        /// </summary>
        [JsonPropertyName("day_signin")]
        public bool? DaySignin { get; set; }
    }
}
