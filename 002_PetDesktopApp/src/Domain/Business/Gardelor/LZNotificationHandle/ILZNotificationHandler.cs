using PetDesktopApp.Domain.Business.Notification;

namespace PetDesktopApp.Domain.Business.Gardelor.LZNotificationHandle;

/// <summary>
/// 一类通知在渠道消息盒中的展示与点击处理; 实现类需有 (object metaData) 构造函数并标注 <see cref="LZConcreteNotificationAttribute"/>
/// </summary>
internal interface ILZNotificationHandler
{
    /// <summary>
    /// Identifies this notification instance.
    /// </summary>
    uint UniqId { get; set; }

    /// <summary>
    /// Builds what the message box shows for this notification.
    /// </summary>
    LZNotificationInfo ProductConcreteLZNotificationDisplayInfo();

    void OnDisplay();

    void OnClickClose();

    void OnClickButton();

    void OnClickBlank();
}

/// <summary>
/// 标明处理类对应的通知类型
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
internal class LZConcreteNotificationAttribute(NotificationType notificationType) : Attribute
{
    /// <summary>
    /// The notification type the marked handler class serves.
    /// </summary>
    public NotificationType NotificationType { get; } = notificationType;
}
