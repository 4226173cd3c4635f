using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload-free Prism event; publishing it only notifies current subscribers.
/// </summary>
public class ActivityPaymentCloseEvent : PubSubEvent
{
}
