using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 充值成功 (pay_success, order_type 1)
/// </summary>
public class PaySuccessMsg : PubSubEvent<PaySuccessInfo>
{
}

public class PaySuccessInfo
{
    public string OutTradeNo { get; set; }
    /// <summary>
    /// ChangeCoins is a string, so parse it before any arithmetic.
    /// </summary>
    public string ChangeCoins { get; set; }
}
