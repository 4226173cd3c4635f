using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 添加隐私模式通知 
    /// </summary>
    public class PrivacyMode : PubSubEvent<bool>
    {

    }
}
