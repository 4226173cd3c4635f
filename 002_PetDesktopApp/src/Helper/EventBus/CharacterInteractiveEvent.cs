using PetDesktopApp.Domain.Model;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload tells subscribers which CharacterInteractiveType value was published.
/// </summary>
public class CharacterInteractiveEvent : PubSubEvent<CharacterInteractiveType>
{
}
