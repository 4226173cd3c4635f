/*
 * Maps a payment push: the order number and type, the package, passport and item ids, the coin
 * change, raw item info, an outstation-goods flag, an activity id and a nested block of payment
 * amounts and currencies.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class PayCommand : MessageCmd
    {
        [JsonPropertyName("payload")]
        public PayCommandInfo Payload
        {
            get;
            set;
        }
    }

    public class PayCommandInfo
    {
        [JsonPropertyName("out_trade_no")]
        public string OutTradeNo {  get; set; }
        [JsonPropertyName("order_type")]
        public int? OrderType { get; set; }
        [JsonPropertyName("package_id")]
        public string PackageId {  get; set; }
        /// <summary>
        /// passport_id is a non-nullable int, so a missing value arrives as 0, while order_type and
        /// activity_id stay null.
        /// </summary>
        [JsonPropertyName("passport_id")]
        public int PassPortId { get; set; }
        [JsonPropertyName("item_id")]
        public string ItemId { get; set; }
        [JsonPropertyName("change_coins")]
        public string ChangeCoins { get; set; }
        /// <summary>
        /// Held as object, so System.Text.Json stores the raw item_info as a JsonElement.
        /// </summary>
        [JsonPropertyName("item_info")]
        public object ItemInfo { get; set; }
        [JsonPropertyName("contains_outstation_goods")]
        public bool? ContainsOutstationGoods { get; set; }
        [JsonPropertyName("pay_info")]
        public PayForLTVVolcInfo PayInfo { get; set; }
        [JsonPropertyName("activity_id")]
        public int? ActivityId { get; set; }
    }

    public class PayForLTVVolcInfo
    {
        [JsonPropertyName("pay_mode")]
        public string PayMode { get; set; }
        /// <summary>
        /// Amounts are strings, and amount with currency and pay_amount with pay_currency are two
        /// separate pairs.
        /// </summary>
        [JsonPropertyName("amount")]
        public string Amount { get; set; }
        [JsonPropertyName("currency")]
        public string Currency { get; set; }
        [JsonPropertyName("pay_amount")]
        public string PayAmount { get; set; }
        [JsonPropertyName("pay_currency")]
        public string PayCurrency { get; set; }
        [JsonPropertyName("pay_from")]
        public string PayFrom { get; set; }
        [JsonPropertyName("platform")]
        public string Platform { get; set; }
    }
}
