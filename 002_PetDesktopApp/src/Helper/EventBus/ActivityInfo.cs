namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 打开活动支付页的参数 (拼到支付页地址上)
/// </summary>
public class ActivityInfo
{
    /// <summary>
    /// Booleans default to false; unset strings stay null.
    /// </summary>
    public string from { get; set; }
    public string pay_package_id { get; set; }
    public string item_id { get; set; }
    public string item_type { get; set; }
    public bool is_renewal { get; set; }
    public bool is_include_vip { get; set; }
}
