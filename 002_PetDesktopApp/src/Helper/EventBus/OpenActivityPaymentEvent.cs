using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload is ActivityInfo, also used by SetPageOpenPaymentvent.
/// </summary>
public class OpenActivityPaymentEvent : PubSubEvent<ActivityInfo>
{
}
