using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 冷启动通知
    /// </summary>
    public class ColdStartWindowShow:PubSubEvent
    {
    }
}
