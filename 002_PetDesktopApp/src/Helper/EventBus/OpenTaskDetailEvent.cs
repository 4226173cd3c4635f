using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    /// 任务辅导通知 
    /// </summary>
    public class OpenTaskDetailEvent : PubSubEvent<string>
    {

    }
}
