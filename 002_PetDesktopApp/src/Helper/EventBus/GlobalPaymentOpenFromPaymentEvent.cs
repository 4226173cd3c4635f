using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// This is a separate event type, so subscribers can tell this source apart.
/// </summary>
public class GlobalPaymentOpenFromPaymentEvent : PubSubEvent<GlobalPaymentInfo>
{
}
