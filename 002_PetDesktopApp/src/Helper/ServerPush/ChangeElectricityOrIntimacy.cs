/*
 * Defines the JSON shape of a server push whose payload changes a character's physical strength
 * and intimacy values and may name a prop motion, audio and GIFs to play. The cmd field comes from
 * MessageCmd.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class ChangeElectricityOrIntimacy : MessageCmd
    {
        [JsonPropertyName("payload")]
        public ChangeValue Payload
        {
            get;
            set;
        }


    }

    public class ChangeValue
    {
        [JsonPropertyName("character_id")]
        public string CharacterId { get; set; }

        /// <summary>
        /// Bound to change_physical_strength despite the property name, and a missing field
        /// deserializes as 0.
        /// </summary>
        [JsonPropertyName("change_physical_strength")]
        public int ChangeElectricity { get; set; }

        [JsonPropertyName("change_intimacy_value")]
        public int ChangeIntimacy { get; set; }

        /// <summary>
        /// Nullable, so an absent have_extra_intimacy stays null instead of becoming false.
        /// </summary>
        [JsonPropertyName("have_extra_intimacy") ]
        public bool? HaveExtraIntimacy { get; set; }

        [JsonPropertyName("prop_motion_name") ]
        public string MotionName { get; set; }

        [JsonPropertyName("prop_id") ]
        public int PropId { get; set; }

        [JsonPropertyName("use_prop") ]
        public int UseProp { get; set; }

        [JsonPropertyName("gif_position")]
        public int GIFPosition { get; set; }

        [JsonPropertyName("gif_style")]
        public int GIFStyle { get; set; }

        [JsonPropertyName("audio")]
        public string PropAudio { get; set; }

        /// <summary>
        /// Each entry describes one GIF with its own position and style. Time and Number are
        /// nullable and stay null when the server omits them.
        /// </summary>
        [JsonPropertyName("prop_gifs")]
        public MultiGIFPlayInfo[] PropGIFS { get; set; }

    }

    public class MultiGIFPlayInfo
    {
        [JsonPropertyName("gif_name")]
        public string GIFName { get; set; }
        [JsonPropertyName("time")]
        public int? Time { get; set; }
        [JsonPropertyName("number")]
        public int? Number { get; set; }
        [JsonPropertyName("gif_position")]
        public int GIFPosition { get; set; }

        [JsonPropertyName("gif_style")]
        public int GIFStyle { get; set; }
    }
}
