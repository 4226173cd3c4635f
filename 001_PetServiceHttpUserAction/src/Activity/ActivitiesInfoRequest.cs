using System.Text.Json.Serialization;

namespace PetService.Http.Activity
{
    /// <summary>
    /// 活动推送、展示上报、礼包领取与购买
    /// </summary>
    public static class ActivitiesInfoRequest
    {
        /// <summary>
        /// 登录后要弹出的活动与站内信
        /// </summary>
        public static Task<HttpBaseResponse<ActivityPushResponse>> GetActivityPushAsync()
        {
            // A null parameter adds no query string, so the request goes to the bare path.
            return HttpManager.Instance.GetAsync<ActivityPushResponse>(ActivityHttpUrl.GetActivityPushAPI, null, null);
        }

        /// <summary>
        /// The list is sent in the JSON body as site_ids. A null list is written as "site_ids":
        /// null rather than left out.
        /// </summary>
        public static Task<HttpBaseResponse<NullResponse>> ReportSiteShowAsync(List<string> siteIds)
        {
            return HttpManager.Instance.PostAsync<NullResponse>(ActivityHttpUrl.ReportSiteShowAPI, new { site_ids = siteIds }, null);
        }

        public static Task<HttpBaseResponse<NullResponse>> ReportActivityShowAsync(List<string> activityIds)
        {
            return HttpManager.Instance.PostAsync<NullResponse>(ActivityHttpUrl.ReportActivityShowAPI, new { activity_ids = activityIds }, null);
        }

        /// <summary>
        /// The id goes into the query string as a raw number, for example "?activity_id=12".
        /// </summary>
        public static Task<HttpBaseResponse<ActivityDetailResponse>> GetActivityDetail(int activityId)
        {
            return HttpManager.Instance.GetAsync<ActivityDetailResponse>(ActivityHttpUrl.GetActivityDetailAPI, new { activity_id = activityId }, null);
        }

        /// <summary>
        /// 领取免费礼包
        /// </summary>
        public static Task<HttpBaseResponse<GetFreePackageResponse>> GetActivityFreePackage(GetFreePackageRequest request)
        {
            // The request object is serialized into the body as it is, so a null ActivityId or
            // ItemId is sent as JSON null. Only query parameters drop nulls.
            return HttpManager.Instance.PostAsync<GetFreePackageResponse>(ActivityHttpUrl.GetActivityFreePackageAPI, request, null);
        }

        /// <summary>
        /// 领取活动礼包
        /// </summary>
        public static Task<HttpBaseResponse<GetFreePackageResponse>> GetActivityPackage(GetFreePackageRequest request)
        {
            // This uses the same request and reply types as the free package call; only the path
            // differs.
            return HttpManager.Instance.PostAsync<GetFreePackageResponse>(ActivityHttpUrl.GetActivityPackageAPI, request, null);
        }

        /// <summary>
        /// 海外下单，返回支付页内容
        /// </summary>
        public static Task<HttpBaseResponse<GlobalOrderInfoResponse>> GetGlobalOrderInfo(GlobalOrderInfoRequest request)
        {
            // The payment page content comes back as a string in CodeContent.
            return HttpManager.Instance.PostAsync<GlobalOrderInfoResponse>(ActivityHttpUrl.GetGlobalOrderInfoAPI, request, null);
        }

        /// <summary>
        /// 用钻石/逗币购买礼包
        /// </summary>
        public static Task<HttpBaseResponse<GetFreePackageResponse>> GetPackageByVirtualCurrencyAsync(GlobalOrderInfoRequest request)
        {
            // This takes the same request type as ordering, but the reply carries reward popup
            // data like a package claim.
            return HttpManager.Instance.PostAsync<GetFreePackageResponse>(ActivityHttpUrl.GetPackageByVirtualCurrencyAPI, request, null);
        }
    }

    /// <summary>
    /// 无数据的回复
    /// </summary>
    public class NullResponse
    {
    }

    public class ActivityPushResponse
    {
        [JsonPropertyName("activity_list")]
        public List<ActivityList> ActivityList { get; set; } = new();

        [JsonPropertyName("site_message_list")]
        public List<SiteMessageList> SiteMessageList { get; set; } = new();
    }

    public class ActivityDetailResponse
    {
        /// <summary>
        /// Null when the reply has no activity_detail key, since this property has no initializer.
        /// </summary>
        [JsonPropertyName("activity_detail")]
        public ActivityList ActivityDetail { get; set; }
    }

    /// <summary>
    /// 活动弹窗
    /// </summary>
    public class ActivityList
    {
        /// <summary>
        /// Nullable numbers stay null when the key is absent, so a missing id can be told apart
        /// from 0.
        /// </summary>
        [JsonPropertyName("activity_id")]
        public int? ActivityId { get; set; }

        [JsonPropertyName("activity_img")]
        public string ActivityImg { get; set; }

        /// <summary>
        /// 关闭按钮样式 JSON
        /// </summary>
        [JsonPropertyName("push_close_style")]
        public string PushCloseStyle { get; set; }

        [JsonPropertyName("push_close_img")]
        public string PushCloseImg { get; set; }

        [JsonPropertyName("activity_items")]
        public List<ActivityItem> ActivityItems { get; set; } = new();
    }

    /// <summary>
    /// 活动弹窗上的按钮/道具
    /// </summary>
    public class ActivityItem
    {
        [JsonPropertyName("activity_btn_id")]
        public int? ActivityBtnId { get; set; }

        /// <summary>
        /// 1 购买 2 免费领取 5 跳转 6 网页 11 领取礼包
        /// </summary>
        [JsonPropertyName("activity_btn_type")]
        public int? ActivityBtnType { get; set; }

        [JsonPropertyName("activity_buy_button_img")]
        public string ActivityBuyButtonImg { get; set; }

        [JsonPropertyName("activity_buy_button_style")]
        public string ActivityBuyButtonStyle { get; set; }

        [JsonPropertyName("buy_button_disable_desc")]
        public string BuyButtonDisableDesc { get; set; }

        [JsonPropertyName("activity_package_id")]
        public int? ActivityPackageId { get; set; }

        /// <summary>
        /// 网页地址或 ResourceUpdateInfo 的 JSON
        /// </summary>
        [JsonPropertyName("activity_content")]
        public string ActivityContent { get; set; }

        [JsonPropertyName("activity_item_style")]
        public string ActivityItemStyle { get; set; }

        [JsonPropertyName("activity_item_desc")]
        public string ActivityItemDesc { get; set; }

        /// <summary>
        /// Null means the key was absent, which is not the same as false.
        /// </summary>
        [JsonPropertyName("do_able")]
        public bool? DoAble { get; set; }

        [JsonPropertyName("limit_buy_times")]
        public int? LimitBuyTimes { get; set; }

        [JsonPropertyName("user_pay_left")]
        public int? UserPayLeft { get; set; }

        [JsonPropertyName("limit_pay_img")]
        public string LimitPayImg { get; set; }

        [JsonPropertyName("package_info")]
        public PackageInfo PackageInfo { get; set; }
    }

    public class PackageInfo
    {
        /// <summary>
        /// 1 钻石直充 2、3 虚拟币
        /// </summary>
        [JsonPropertyName("price_type")]
        public int? PriceType { get; set; }
    }

    /// <summary>
    /// 站内信
    /// </summary>
    public class SiteMessageList
    {
        [JsonPropertyName("site_id")]
        public int? SiteId { get; set; }

        /// <summary>
        /// 1 充值礼包 2 图片跳转 3 限时礼包 4 活动礼包
        /// </summary>
        [JsonPropertyName("activity_type")]
        public int? ActivityType { get; set; }

        [JsonPropertyName("activity_id")]
        public int? ActivityId { get; set; }

        [JsonPropertyName("operate_img")]
        public string OperateImg { get; set; }

        [JsonPropertyName("activity_detail_content")]
        public string ActivityDetailContent { get; set; }

        [JsonPropertyName("package_id")]
        public int? PackageId { get; set; }

        [JsonPropertyName("price_type")]
        public int? PriceType { get; set; }

        /// <summary>
        /// This arrives as a nested object. ActivityItem.ActivityContent carries the same kind of
        /// data as a JSON string that still needs parsing.
        /// </summary>
        [JsonPropertyName("resource_update_info")]
        public ResourceUpdateInfo ResourceUpdateInfo { get; set; }

        [JsonPropertyName("time_limited_package_id")]
        public int? TimeLimitedPackageID { get; set; }

        /// <summary>
        /// 1、3 桌面端 2 手机端
        /// </summary>
        [JsonPropertyName("time_limited_package_platfrom")]
        public int? TimeLimitedPackagePlatfrom { get; set; }

        /// <summary>
        /// 弹窗样式: Activityproperties 的 JSON
        /// </summary>
        [JsonPropertyName("attribute_info")]
        public string AttributeInfo { get; set; }
    }

    /// <summary>
    /// 站内信弹窗样式
    /// </summary>
    public class Activityproperties
    {
        [JsonPropertyName("activity_close_background")]
        public string ActivityCloseBackground { get; set; }

        [JsonPropertyName("activity_close_border_thickness")]
        public string ActivityCloseBorderThickness { get; set; }

        [JsonPropertyName("activity_close_border_brush")]
        public string ActivityCloseBorderBrush { get; set; }

        /// <summary>
        /// Non-nullable doubles read as 0 when absent. The nullable ones let a missing size be told
        /// apart from a zero size.
        /// </summary>
        [JsonPropertyName("activity_close_extend_top")]
        public double ActivityCloseExtendTop { get; set; }

        [JsonPropertyName("activity_close_extend_right")]
        public double ActivityCloseExtendRight { get; set; }

        [JsonPropertyName("activity_close_width")]
        public double? ActivityCloseWidth { get; set; }

        [JsonPropertyName("activity_close_height")]
        public double? ActivityCloseHeight { get; set; }

        [JsonPropertyName("activity_button_border_brush")]
        public string ActivityButtonBorderBrush { get; set; }

        [JsonPropertyName("activity_button_border_thickness")]
        public double? ActivityButtonBorderThickness { get; set; }

        [JsonPropertyName("activity_button_width")]
        public double ActivityButtonWidth { get; set; }

        [JsonPropertyName("activity_button_height")]
        public double ActivityButtonHeight { get; set; }

        /// <summary>
        /// The key is matched literally, including its spelling.
        /// </summary>
        [JsonPropertyName("activity_buttton_extend_top")]
        public double ActivityButttonExtendTop { get; set; }

        [JsonPropertyName("activity_button_extend_left")]
        public double ActivityButtonExtendLeft { get; set; }

        /// <summary>
        /// "1" 显示详情按钮
        /// </summary>
        [JsonPropertyName("activity_detailbtnvis")]
        public string ActivityDetailbtnvis { get; set; }

        [JsonPropertyName("activity_detailbtnsize")]
        public double ActivityDetailbtnsize { get; set; }

        [JsonPropertyName("activity_detail_btn_fillcolor")]
        public string ActivityDetailBtnFillcolor { get; set; }

        [JsonPropertyName("activity_detail_btnbtnextendleft")]
        public double ActivityDetailBtnbtnextendleft { get; set; }

        [JsonPropertyName("activity_detail_btn_extend_top")]
        public double ActivityDetailBtnExtendTop { get; set; }

        [JsonPropertyName("activity_detail_content_foreground")]
        public string ActivityDetailContentForeground { get; set; }

        [JsonPropertyName("activity_detail_title_foreground")]
        public string ActivityDetailTitleForeground { get; set; }

        [JsonPropertyName("activity_detail_background_source")]
        public string ActivityDetailBackgroundSource { get; set; }
    }

    /// <summary>
    /// 跳转目标
    /// </summary>
    public class ResourceUpdateInfo
    {
        /// <summary>
        /// ResourceUpdateInfoItemType
        /// </summary>
        [JsonPropertyName("item_type")]
        public int ItemType { get; set; }

        [JsonPropertyName("item_id")]
        public int? ItemId { get; set; }

        [JsonPropertyName("item_name")]
        public string ItemName { get; set; }

        [JsonPropertyName("is_official")]
        public bool? IsOfficial { get; set; }

        [JsonPropertyName("character_id")]
        public int? CharacterId { get; set; }

        [JsonPropertyName("figure_id")]
        public int? FigureId { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("quest_operation_version")]
        public string QuestOperationVersion { get; set; }
    }

    /// <summary>
    /// These numbers are compared with item_type from the server, so renumbering a member changes
    /// which target is matched.
    /// </summary>
    public enum ResourceUpdateInfoItemType
    {
        UGCPackage = 1,
        GamePackage = 2,
        SkinPackage = 3,
        MallItem = 4,
        MainStoryPackages = 5,
        CharacterStory = 6,
        Pass = 7,
        Activity = 8,
        ActivityStoryList = 9,
        MembershipPage = 10
    }

    public class GetFreePackageRequest
    {
        [JsonPropertyName("activity_id")]
        public int? ActivityId { get; set; }

        [JsonPropertyName("item_id")]
        public int? ItemId { get; set; }
    }

    public class GetFreePackageResponse
    {
        /// <summary>
        /// 奖励列表的 JSON
        /// </summary>
        [JsonPropertyName("popup_data")]
        public string PopupData { get; set; }
    }

    /// <summary>
    /// 下单
    /// </summary>
    public class GlobalOrderInfoRequest
    {
        [JsonPropertyName("pay_package_id")]
        public int? PayPackageId { get; set; }

        /// <summary>
        /// A null mode is sent in the body as JSON null.
        /// </summary>
        [JsonPropertyName("pay_mode")]
        public string PayMode { get; set; }

        [JsonPropertyName("item_id")]
        public int? ItemId { get; set; }

        [JsonPropertyName("item_type")]
        public int? ItemType { get; set; }

        [JsonPropertyName("pay_from")]
        public string PayFrom { get; set; }
    }

    public class GlobalOrderInfoResponse
    {
        [JsonPropertyName("code_content")]
        public string CodeContent { get; set; }
    }
}
