using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 刷新奖励页数据
    /// </summary>
    public class RwaradAchievementPage : PubSubEvent<int>
    {

    }
}
