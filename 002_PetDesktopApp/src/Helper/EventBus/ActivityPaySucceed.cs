using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Carries PaySucceedInfo, the same payload type as OpenGetProps.
/// </summary>
public class ActivityPaySucceed : PubSubEvent<PaySucceedInfo>
{
}
