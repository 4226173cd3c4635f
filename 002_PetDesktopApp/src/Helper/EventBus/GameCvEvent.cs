using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// String payload; null is passed through to subscribers unchanged.
/// </summary>
public class GameCvEvent : PubSubEvent<string>
{
}
