using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Nullable int payload; null is distinct from 0 for subscribers.
/// </summary>
public class OpenActivityPromoteEvent : PubSubEvent<int?>
{
}
