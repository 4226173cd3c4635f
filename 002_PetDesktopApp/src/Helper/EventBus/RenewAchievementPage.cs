using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 刷新页面数据
    /// </summary>
    public class RenewAchievementPage : PubSubEvent<NotifityTaskInfo>
    {
     
    }
}
