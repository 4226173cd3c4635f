using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload-free Prism event; publishing with no subscribers does nothing.
/// </summary>
public class DailyEndEvent : PubSubEvent
{
}
