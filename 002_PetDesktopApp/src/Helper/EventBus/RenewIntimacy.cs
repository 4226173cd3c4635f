using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 相应 亲密度更新  事件
    /// </summary>
    public class RenewIntimacy : PubSubEvent
    {

    }
}
