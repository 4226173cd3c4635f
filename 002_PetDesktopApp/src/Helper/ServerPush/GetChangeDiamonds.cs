/*
 * Maps a diamond-change push: the amount as a string, an optional recharge flag and change type,
 * and free-form tracking data.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class GetChangeDiamonds : MessageCmd
    {
        [JsonPropertyName("payload")]
        public ChangeDiamond Payload
        {
            get;
            set;
        }
    }

    public class ChangeDiamond
    {
        [JsonPropertyName("change_diamonds")]
        public string ChangeDiamonds { get; set; }

        [JsonPropertyName("is_recharge")]
        public bool? IsRecharge { get; set; }

        [JsonPropertyName("change_type")]
        public int? ChangeType { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json fills it with a JsonElement that holds the raw
        /// tracking_info value.
        /// </summary>
        [JsonPropertyName("tracking_info")]
        public object TrackingInfo { get; set; }
    }
}
