using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 打开设置里的活动页
/// </summary>
public class OpenActivityPageEvent : PubSubEvent<CommonStringAndInt>
{
}
