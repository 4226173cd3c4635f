using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 军团账号已登录，需要用其登录态登录
    /// </summary>
    public class GardelorLoginEvent : PubSubEvent
    {
    }
}
