using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Bool payload, passed to subscribers exactly as published.
/// </summary>
public class GameAssistantSwitchChangeEvent : PubSubEvent<bool>
{
}
