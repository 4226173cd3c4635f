using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Same ActivityInfo payload as OpenActivityPaymentEvent, but a separate event type.
/// </summary>
public class SetPageOpenPaymentvent : PubSubEvent<ActivityInfo>
{
}
