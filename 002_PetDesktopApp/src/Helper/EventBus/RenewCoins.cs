using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 相应 虫子数量  事件
    /// </summary>
    public class RenewCoins : PubSubEvent
    {

    }
}
