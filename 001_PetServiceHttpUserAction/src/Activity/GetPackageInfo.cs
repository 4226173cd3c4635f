using System.Text.Json.Serialization;

namespace PetService.Http.Activity
{
    /// <summary>
    /// 钻石兑换逗币
    /// </summary>
    public static class GetPackageInfo
    {
        /// <summary>
        /// Plain GET with no query parameters.
        /// </summary>
        public static Task<HttpBaseResponse<DiamondToCoinsPackageResponse>> GetDiamondToCoinsPackageINfoAsync()
        {
            return HttpManager.Instance.GetAsync<DiamondToCoinsPackageResponse>(ActivityHttpUrl.GetDiamondToCoinsPackageAPI, null, null);
        }

        /// <summary>
        /// Number is non-nullable, so it is always sent, as 0 when not set. DiamondToCoinId is sent
        /// as null when unset.
        /// </summary>
        public static Task<HttpBaseResponse<NullResponse>> DiamondToCoinsAsync(DiamondToCoinsInfo info)
        {
            return HttpManager.Instance.PostAsync<NullResponse>(ActivityHttpUrl.DiamondToCoinsAPI, info, null);
        }
    }

    public class DiamondToCoinsPackageResponse
    {
        [JsonPropertyName("diamond_to_coins_list")]
        public List<DiamondToCoinsPackage> DiamondToCoinsList { get; set; } = new();
    }

    /// <summary>
    /// 兑换套餐
    /// </summary>
    public class DiamondToCoinsPackage
    {
        [JsonPropertyName("diamond_to_coins_package_id")]
        public int? DiamondToCoinsPackageId { get; set; }

        [JsonPropertyName("coins")]
        public int? Coins { get; set; }

        /// <summary>
        /// Nullable: a missing bonus reads as null, not 0.
        /// </summary>
        [JsonPropertyName("give_coins")]
        public int? GiveCoins { get; set; }

        /// <summary>
        /// 价格(钻石)
        /// </summary>
        [JsonPropertyName("current_price")]
        public string CurrentPrce { get; set; }

        [JsonPropertyName("can_buy")]
        public bool? CanBuy { get; set; }

        [JsonPropertyName("is_buy_limit")]
        public bool? IsBuyLimit { get; set; }
    }

    public class DiamondToCoinsInfo
    {
        /// <summary>
        /// This key differs from diamond_to_coins_package_id in the package list, and both are
        /// matched literally.
        /// </summary>
        [JsonPropertyName("diamond_to_coin_id")]
        public int? DiamondToCoinId { get; set; }

        [JsonPropertyName("number")]
        public int Number { get; set; }
    }
}
