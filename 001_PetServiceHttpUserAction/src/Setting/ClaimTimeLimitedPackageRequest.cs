using System.Text.Json;
using System.Text.Json.Serialization;

namespace PetService.Http.Setting
{
    /// <summary>
    /// 领取限时礼包/活动奖励，PopupData 是奖励列表(GetRewardInfo 数组)的 JSON
    /// </summary>
    public static class ClaimTimeLimitedPackageRequest
    {
        /// <summary>
        /// Posts the package id as "package_id". PopupData in the reply is a JSON string and needs
        /// a second parse into a GetRewardInfo list.
        /// </summary>
        public static Task<HttpBaseResponse<TimeLimitedPackageRequest>> GetTimeLimitedPackageInfo(int? packageId)
        {
            // The anonymous object's property names become the JSON keys, so renaming package_id
            // changes the request.
            return HttpManager.Instance.PostAsync<TimeLimitedPackageRequest>(SettingHttpUrl.ClaimTimeLimitedPackageAPI, new { package_id = packageId }, null);
        }

        /// <summary>
        /// Same reply shape as the time-limited claim. Here "type" is sent next to "package_id"
        /// under the variable's own name.
        /// </summary>
        public static Task<HttpBaseResponse<TimeLimitedPackageRequest>> GetActivityRewardInfo(int? packageId, int type)
        {
            return HttpManager.Instance.PostAsync<TimeLimitedPackageRequest>(SettingHttpUrl.ClaimActivityRewardAPI, new { package_id = packageId, type }, null);
        }
    }

    /// <summary>
    /// Carries the reward list as raw JSON text, not as objects.
    /// </summary>
    public class TimeLimitedPackageRequest
    {
        /// <summary>
        /// A string holding a JSON array. An absent key leaves it null, so check before the second
        /// parse.
        /// </summary>
        [JsonPropertyName("popup_data")]
        public string PopupData { get; set; }
    }

    /// <summary>
    /// 奖励: RewardType 1 道具, 2 角色, 3 皮肤; 其余字段原样保留以便序列化后交给换装
    /// </summary>
    public class GetRewardInfo
    {
        [JsonPropertyName("type")]
        public int RewardType { get; set; }

        /// <summary>
        /// Plain items granted by this reward. May be null when the server leaves the key out.
        /// </summary>
        [JsonPropertyName("goods")]
        public List<GoodsTypeInfo> GoodsList { get; set; }

        [JsonPropertyName("related_goods_list")]
        public List<GoodsTypeInfo> RelatedGoodsList { get; set; }

        [JsonPropertyName("related_popup_data")]
        public RelatedPopupDataInfo RelatedPopupData { get; set; }

        /// <summary>
        /// Nullable, because only role and skin rewards are expected to carry a role.
        /// </summary>
        [JsonPropertyName("character_id")]
        public int? CharacterId { get; set; }

        [JsonPropertyName("default_figure_id")]
        public int? DefaultFigureId { get; set; }

        [JsonPropertyName("default_figure_info")]
        public DefaultFigureInfo defaultFigureInfo { get; set; }

        [JsonPropertyName("nick_name")]
        public string NickName { get; set; }

        [JsonPropertyName("operate_text")]
        public string OperateText { get; set; }

        [JsonPropertyName("pic_url")]
        public string PicUrl { get; set; }

        [JsonPropertyName("current_price")]
        public string CurrentPrice { get; set; }

        /// <summary>
        /// 0 金币, 其它 钻石
        /// </summary>
        [JsonPropertyName("price_type")]
        public int? PriceType { get; set; }

        [JsonPropertyName("user_owns_character")]
        public bool? UserOwnsCharacter { get; set; }

        /// <summary>
        /// Keys with no mapped property land here, so serializing this object again keeps them for
        /// the outfit change.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Others { get; set; }
    }

    public class DefaultFigureInfo
    {
        [JsonPropertyName("default_figure_avatar")]
        public string DefaultFigureAvatar { get; set; }
    }

    /// <summary>
    /// 道具
    /// </summary>
    public class GoodsTypeInfo
    {
        [JsonPropertyName("item_type")]
        public int ItemType { get; set; }

        [JsonPropertyName("item_name")]
        public string ItemName { get; set; }

        [JsonPropertyName("item_img")]
        public string PicUrl { get; set; }

        [JsonPropertyName("item_level")]
        public int ItemLevel { get; set; }

        [JsonPropertyName("number")]
        public int Number { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key reads as 0 rather than null.
        /// </summary>
        [JsonPropertyName("character_id")]
        public int CharacterId { get; set; }

        [JsonPropertyName("figure_id")]
        public int FigureId { get; set; }
    }

    /// <summary>
    /// 奖励附带的宣传弹窗
    /// </summary>
    public class RelatedPopupDataInfo
    {
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("sub_title")]
        public string SubTitle { get; set; }

        [JsonPropertyName("image_url")]
        public string ImageUrl { get; set; }

        [JsonPropertyName("button_text")]
        public string ButtonText { get; set; }

        [JsonPropertyName("button_type")]
        public int? ButtonType { get; set; }

        [JsonPropertyName("button_data")]
        public string ButtonData { get; set; }
    }

    /// <summary>
    /// Members have implicit values 0, 1, 2. Reordering them changes the numbers.
    /// </summary>
    public enum RetrieveItemNotificationType
    {
        RetrieveRegularItemAndPromotion,
        RetrieveRegularItem,
        RetrieveCharacter
    }
}
