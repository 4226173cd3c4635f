using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Signal-only event; Prism holds default subscriptions weakly.
/// </summary>
public class ClosePaySucceedWindow : PubSubEvent
{
}
