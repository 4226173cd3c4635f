using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Int payload; subscribers run on the publisher's thread by default.
/// </summary>
public class IntimacyInfoChangedEvent : PubSubEvent<int>
{
}
