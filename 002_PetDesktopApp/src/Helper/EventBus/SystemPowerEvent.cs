using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 系统休眠/唤醒/锁屏
/// </summary>
public class SystemPowerEvent : PubSubEvent<SystemPowerStatus>
{
}

/// <summary>
/// The power and session states that SystemPowerEvent delivers to its subscribers.
/// </summary>
public enum SystemPowerStatus
{
    Resume,
    Suspend,
    Lock,
    Monitoroff
}
