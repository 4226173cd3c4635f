namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 海外支付: 订单页地址与来源
/// </summary>
public class GlobalPaymentInfo
{
    public string Uri { get; set; }
    public string from { get; set; }
}
