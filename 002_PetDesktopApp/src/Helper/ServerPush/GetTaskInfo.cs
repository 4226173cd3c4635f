/*
 * Maps a push that describes a task: its ids, its type and group codes, titles in three languages,
 * an icon, and the coins, experience, physical strength and intimacy tied to it.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class GetTaskInfo : MessageCmd
    {
        [JsonPropertyName("payload")]
        public TaskInfo Payload
        {
            get;
            set;
        }
    }

    public class TaskInfo
    {
        /// <summary>
        /// Non-nullable ints deserialize a missing field as 0, so 0 cannot be told apart from an
        /// absent task_id.
        /// </summary>
        [JsonPropertyName("task_id")]
        public int TaskId
        {
            get;
            set;
        }

        [JsonPropertyName("user_task_id")]
        public int UserTaskId
        {
            get;
            set;
        }

        [JsonPropertyName("task_type")]
        public int TaskType
        {
            get;
            set;
        }

        [JsonPropertyName("task_group")]
        public int TaskGroup
        {
            get;
            set;
        }

        [JsonPropertyName("title")]
        public string TaskTitle
        {
            get;
            set;
        }

        [JsonPropertyName("title_ja")]
        public string TaskTitle_JA
        {
            get;
            set;
        }

        [JsonPropertyName("title_en")]
        public string TaskTitle_EN
        {
            get;
            set;
        }

        [JsonPropertyName("icon_url")]
        public string IconUrl
        {
            get;
            set;
        }

        [JsonPropertyName("coins")]
        public int Coins
        {
            get;
            set;
        }

        /// <summary>
        /// Exp is the only nullable number here, so only its absence is kept as null.
        /// </summary>
        [JsonPropertyName("exp")]
        public int? Exp
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the same JSON names as ChangeValue in ChangeElectricityOrIntimacy.
        /// </summary>
        [JsonPropertyName("change_physical_strength")]
        public int ChangePhysicalStrength { get; set; }

        [JsonPropertyName("change_intimacy_value")]
        public int ChangeIntimacyValue { get; set; }
    }
}
