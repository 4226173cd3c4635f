/*
 * Maps a coin-change push: the amount, a recharge flag and a change type code.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class GetChangeCoin : MessageCmd
    {
        [JsonPropertyName("payload")]
        public ChangeCoin Payload
        {
            get;
            set;
        }
    }

    public class ChangeCoin
    {
        /// <summary>
        /// change_coins is a string here, so under default System.Text.Json options a JSON number
        /// in this field fails deserialization.
        /// </summary>
        [JsonPropertyName("change_coins")]
        public string ChangeCoins { get; set; }

        [JsonPropertyName("is_recharge")]
        public bool IsRecharge { get; set; }

        [JsonPropertyName("change_type")]
        public int ChangeType { get; set; }
    }
}
