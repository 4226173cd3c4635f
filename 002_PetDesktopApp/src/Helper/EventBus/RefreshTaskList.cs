using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload identifies the finished task by id and type.
/// </summary>
public class RefreshTaskList : PubSubEvent<NotifityTaskInfo>
{
}
