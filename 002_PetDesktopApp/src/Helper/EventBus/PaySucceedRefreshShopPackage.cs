using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// String payload, passed to subscribers exactly as published.
/// </summary>
public class PaySucceedRefreshShopPackage : PubSubEvent<string>
{
}
