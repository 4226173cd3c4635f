using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 相应今日首次唤醒
    /// </summary>
    public class TodayFirstAwaken : PubSubEvent
    {

    }
}
