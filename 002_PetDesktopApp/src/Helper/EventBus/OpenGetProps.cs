using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Carries PaySucceedInfo, the same payload type as ActivityPaySucceed.
/// </summary>
public class OpenGetProps : PubSubEvent<PaySucceedInfo>
{
}
