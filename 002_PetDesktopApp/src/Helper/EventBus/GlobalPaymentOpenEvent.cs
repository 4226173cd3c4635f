using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Same payload type as the two FromActivityEmail and FromPayment events.
/// </summary>
public class GlobalPaymentOpenEvent : PubSubEvent<GlobalPaymentInfo>
{
}
