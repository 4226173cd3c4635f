using System.Text.Json.Serialization;
using PetService.Http.Activity;
using PetService.Http.UserAction;

namespace PetService.Http.Login
{
    /// <summary>
    /// 用户信息与行为上报
    /// </summary>
    public class User
    {
        public static Task<HttpBaseResponse<BaseInfo>> GetInfo()
        {
            return HttpManager.Instance.GetAsync<BaseInfo>(LoginHttpUrl.GetUserInfoAPI, null, null);
        }

        /// <summary>
        /// 按行为类型上报: action_type 为枚举名, action_type_value 为枚举值
        /// </summary>
        public static Task<HttpBaseResponse<NullResponse>> ReportUserAction(UserActionType actionType, string characterId, object cp_event_para, int actionTime)
        {
            // Both the enum name and its integer value are sent; for example TouchHead gives
            // "TouchHead" and 2. Renaming a member changes the first, reordering changes the
            // second.
            var body = new ReportUserActionRequest
            {
                ActionType = actionType.ToString(),
                ActionTypeValue = (int)actionType,
                CharaterId = characterId,
                ActionContent = cp_event_para,
                ActionTime = actionTime
            };
            return HttpManager.Instance.PostAsync<NullResponse>(UserActionHttpUrl.ReportUserActionAPI, body, null);
        }

        public static Task<HttpBaseResponse<object>> UpdateUserCharacterLanguage(string language)
        {
            return HttpManager.Instance.PostAsync<object>(LoginHttpUrl.UpdateCharacterLanguageAPI, new { character_language = language }, null);
        }

        public class BaseInfo
        {
            [JsonPropertyName("id")]
            public long Id { get; set; }

            [JsonPropertyName("username")]
            public string UserName { get; set; }

            /// <summary>
            /// VipStatus, Sex and FigureBeingId are nullable, so a null or missing key leaves null
            /// rather than 0.
            /// </summary>
            [JsonPropertyName("vip_status")]
            public int? VipStatus { get; set; }

            [JsonPropertyName("is_superuser")]
            public bool IsSuperuser { get; set; }

            [JsonPropertyName("character_language")]
            public string CharacterLanguage { get; set; }

            [JsonPropertyName("character_being_used")]
            public long CharacterBeingUsed { get; set; }

            [JsonPropertyName("figure_being_id")]
            public long? FigureBeingId { get; set; }

            [JsonPropertyName("figure_name")]
            public string FigureName { get; set; }

            [JsonPropertyName("electricity")]
            public long Electricity { get; set; }

            /// <summary>
            /// Coins and Diamonds arrive as strings and must be parsed before any arithmetic.
            /// </summary>
            [JsonPropertyName("coins")]
            public string Coins { get; set; }

            [JsonPropertyName("diamonds")]
            public string Diamonds { get; set; }

            /// <summary>
            /// 形象动作: {形象id: {动作: [序号]}}
            /// </summary>
            [JsonPropertyName("user_figure_action")]
            public object UserFigureAction { get; set; }

            [JsonPropertyName("privacy_mode_switch")]
            public bool PrivacyModeSwitch { get; set; }

            [JsonPropertyName("phone")]
            public string Phone { get; set; }

            [JsonPropertyName("email")]
            public string Email { get; set; }

            [JsonPropertyName("sex")]
            public int? Sex { get; set; }

            [JsonPropertyName("birthday")]
            public string Birthday { get; set; }

            [JsonPropertyName("has_password")]
            public bool HasPassword { get; set; }

            [JsonPropertyName("has_privacy_password")]
            public bool HasPrivacyPassword { get; set; }

            [JsonPropertyName("is_wx_bind")]
            public bool IsWXBind { get; set; }

            [JsonPropertyName("is_qq_bind")]
            public bool IsQQBind { get; set; }
        }

        /// <summary>
        /// 对话时的游戏截图
        /// </summary>
        public class ServerMessageID
        {
            [JsonPropertyName("client_message_id")]
            public string ClientMessageId { get; set; }

            [JsonPropertyName("current_audio_screen_shot")]
            public string CurrentAudioScreenShot { get; set; }

            /// <summary>
            /// Game is object, so it deserializes to a JsonElement just like UserFigureAction.
            /// </summary>
            [JsonPropertyName("game")]
            public object Game { get; set; }
        }

        /// <summary>
        /// Values follow declaration order from Unknown 0, for example TALK_WITH_SCREENSHOT is 9.
        /// New members must go at the end so existing reported values keep their meaning.
        /// </summary>
        public enum UserActionType
        {
            Unknown,
            Button,
            TouchHead,
            TouchBody,
            TouchBigLeg,
            TouchBigLeg2,
            TouchHandL,
            TouchHandR,
            TouchBadyAttribute,
            TALK_WITH_SCREENSHOT,
            Suspend,
            Resume,
            ReportActive30Minutes,
            ReportComputerInUse,
            ReportComputerNotInUse,
            OpenActivityEmail,
            OpenLimittedTimeSalePage,
            OpenCharacterStorePage,
            AchievementPage,
            OpenGameLibraryPage,
            OpenPassPage
        }
    }
}
