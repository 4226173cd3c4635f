namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 支付成功/领取后的奖励: ItemInfo 为奖励列表的 JSON
/// </summary>
public class PaySucceedInfo
{
    public string ItemInfo { get; set; }
    /// <summary>
    /// 是否含需去兑换商店领取的奖励
    /// </summary>
    public bool? HaveOutstationGoods { get; set; }
}
