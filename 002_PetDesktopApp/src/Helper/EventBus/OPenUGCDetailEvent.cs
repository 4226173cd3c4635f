using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

public class OPenUGCDetailEvent : PubSubEvent<OPenUGCDetailInfo>
{
}

/// <summary>
/// 作品/形象详情: category 1 官方, 0 用户
/// </summary>
public class OPenUGCDetailInfo
{
    public string id { get; set; }
    public string figure_id { get; set; }
    /// <summary>
    /// Compare category as the string "1" or "0", not as an int.
    /// </summary>
    public string category { get; set; }
}
