using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Has no payload; subscribers receive only the notification.
/// </summary>
public class UpdateEmailStatus : PubSubEvent
{
}
