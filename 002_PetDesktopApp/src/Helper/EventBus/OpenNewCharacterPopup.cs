using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// String payload; subscribers run on the publisher's thread by default.
/// </summary>
public class OpenNewCharacterPopup : PubSubEvent<string>
{
}
