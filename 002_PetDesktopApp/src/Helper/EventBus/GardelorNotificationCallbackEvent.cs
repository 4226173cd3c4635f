using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// String payload, passed through to subscribers unchanged, including null.
/// </summary>
public class GardelorNotificationCallbackEvent : PubSubEvent<string>
{
}
