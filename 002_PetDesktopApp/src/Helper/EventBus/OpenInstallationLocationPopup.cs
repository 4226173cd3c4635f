using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Int payload, passed to subscribers exactly as published.
/// </summary>
public class OpenInstallationLocationPopup : PubSubEvent<int>
{
}
