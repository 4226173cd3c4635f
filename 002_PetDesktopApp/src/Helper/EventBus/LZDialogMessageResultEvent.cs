using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Payload is a WPF MessageBoxResult value passed unchanged.
/// </summary>
public class LZDialogMessageResultEvent : PubSubEvent<MessageBoxResult>
{
}
