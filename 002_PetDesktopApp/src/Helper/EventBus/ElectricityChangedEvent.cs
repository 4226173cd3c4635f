using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Signal-only; subscribers must read the current value themselves.
/// </summary>
public class ElectricityChangedEvent : PubSubEvent
{
}
