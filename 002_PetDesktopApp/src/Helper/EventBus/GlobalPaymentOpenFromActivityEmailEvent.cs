using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// This is a separate event type from GlobalPaymentOpenEvent, so its subscribers do not receive
/// those publishes.
/// </summary>
public class GlobalPaymentOpenFromActivityEmailEvent : PubSubEvent<GlobalPaymentInfo>
{
}
