using System.Text.Json.Serialization;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// 消息盒托盘消息实现
    /// </summary>
    class LZNotificationInfo
    {
        /// <summary>
        /// 图标URL；推荐尺寸 64x64
        /// </summary>
        [JsonPropertyName("iconUrl")]
        public string IconUrl { get; set; }

        /// <summary>
        /// 图片URL(弹窗高度为144,宽度默认为280)
        /// </summary>
        [JsonPropertyName("pictureUrl")]
        public string PictureUrl { get; set; }

        /// <summary>
        /// 消息标题
        /// </summary>
        [JsonPropertyName("title")]
        public string? Title { get; set; }

        /// <summary>
        /// 消息描述
        /// </summary>
        [JsonPropertyName("description")]
        public string? Description { get; set; }

        /// <summary>
        /// Toast 通知点击回调类型（1: 显示主窗口 2: 外部浏览器打开 3: 切换到逗逗逗鸡页）示例：1
        /// LZNotificationType
        /// </summary>
        [JsonPropertyName("fun")]
        public LZNotificationType Fun { get; set; }

        /// <summary>
        /// 显示消息列表（最多 5 条）示例：
        /// string[]
        /// </summary>
        [JsonPropertyName("showlist")]
        public object? ShowList { get; set; }

        /// <summary>
        /// 通知附加值(当fun为2时为URL 当fun为3时为逗逗Tab如email,com.lenovo.brinoro.doudouapp是email)
        /// object value NotifyValue
        /// </summary>
        [JsonPropertyName("notify_val")]

        public NotifyValue? NotifyVal { get; set; }

        /// <summary>
        /// 展示时长，小于等于0不展示text
        /// </summary>
        [JsonPropertyName("showDuration")]
        public int ShowDuration { get; set; }
    }



    /// <summary>
    /// 通知附加值
    /// </summary>
    internal class NotifyValue
    {
        /// <summary>
        /// Toast 通知点击回调类型（1: 显示主窗口 2: 外部浏览器打开 3: 切换到逗逗逗鸡页）示例：1
        /// LZNotificationType
        /// </summary>
        [JsonPropertyName("fun")]
        public LZNotificationType Fun { get; set; }

        /// <summary>
        /// 具体到动作 fun为3时有效 跳转到邮件都填写email
        /// LZNotificationActionType
        /// </summary>
        [JsonPropertyName("action")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public LZNotificationActionType? Action { get; set; }

        /// <summary>
        /// 点击具体参数
        /// fun等于2时为URL字符串，fun等于3时为Tab字符串,fun等于4时为html的数组
        /// object value
        /// </summary>
        [JsonPropertyName("data")]
        public object? Data { get; set; }
    }
}
