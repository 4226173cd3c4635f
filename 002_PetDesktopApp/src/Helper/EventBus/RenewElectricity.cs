using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 相应 电量  事件
    /// </summary>
    public class RenewElectricity : PubSubEvent
    {

    }
}
