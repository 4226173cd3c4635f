/*
 * Maps a push that announces a medal, with its ids, icon URL and a title in default, Japanese and
 * English forms.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class GetMedalInfo : MessageCmd
    {
        [JsonPropertyName("payload")]
        public MedalInfo Payload { get; set; }
    }

    public class MedalInfo
    {
        /// <summary>
        /// Both ids are nullable, so a push without them leaves null rather than 0.
        /// </summary>
        [JsonPropertyName("user_medal_id")]
        public int? UserMedalId { get; set; }    
        [JsonPropertyName("medal_id")]
        public int? MedalId { get; set; }    
        [JsonPropertyName("icon_url")]
        public string IconUrl { get; set; }    
        [JsonPropertyName("title")]
        public string Title { get; set; }       
        [JsonPropertyName("title_ja")]
        public string Title_Ja { get; set; }       
        [JsonPropertyName("title_en")]
        public string Title_En { get; set; }
    }
}
