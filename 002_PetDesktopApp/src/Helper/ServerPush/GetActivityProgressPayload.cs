/*
 * Describes the JSON shape of a push that carries an activity's icon, title, content and button
 * type, with separate Japanese and English variants of the text fields.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class GetActivityProgressPayload : MessageCmd
    {
        [JsonPropertyName("payload")]
        public GetActivityProgress Payload { get; set; }
    }


    public class GetActivityProgress
    {
        /// <summary>
        /// Nullable, so an absent activity_id or button_type can be told apart from 0.
        /// </summary>
        [JsonPropertyName("activity_id")]
        public int? ActivityId { get; set; }

        [JsonPropertyName("activity_icon")]
        public string ActivityIcon { get; set; }

        [JsonPropertyName("activity_title")]
        public string ActivityTitle { get; set; }

        /// <summary>
        /// The _ja and _en fields are independent properties, and any missing one stays null.
        /// </summary>
        [JsonPropertyName("activity_title_ja")]
        public string ActivityTitleJa { get; set; }

        [JsonPropertyName("activity_title_en")]
        public string ActivityTitleEn { get; set; }

        [JsonPropertyName("activity_content")]
        public string ActivityContent { get; set; }

        [JsonPropertyName("activity_content_ja")]
        public string ActivityContentJa { get; set; }

        [JsonPropertyName("activity_content_en")]
        public string ActivityContentEn { get; set; }

        [JsonPropertyName("button_type")]
        public int? ButtonType { get; set; }
    }
}
