using PetService.Http.UnreadStatus;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 刷新小红点
/// </summary>
public class RenewUnreadStatus : PubSubEvent<UnreadStatus>
{
}
