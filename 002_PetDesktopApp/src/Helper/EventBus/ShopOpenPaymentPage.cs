using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// The payload string is passed to subscribers exactly as the publisher gave it.
/// </summary>
public class ShopOpenPaymentPage : PubSubEvent<string>
{
}
