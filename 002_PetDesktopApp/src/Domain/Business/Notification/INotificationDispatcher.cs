namespace PetDesktopApp.Domain.Business.Notification
{
    /// <summary>
    /// 通知类型, 数值大的先展示
    /// </summary>
    public enum NotificationType
    {
        Task,
        Medal,
        ActivityProgress,
        Message
    }

    /// <summary>
    /// 通知排队展示
    /// </summary>
    public interface INotificationDispatcher
    {
        void PushNotification(NotificationType notifyType, object metaData);
    }

    /// <summary>
    /// 主动发起通知的一方
    /// </summary>
    public interface INotificationActiveNotifier
    {
    }

    /// <summary>
    /// 一条通知的展示窗口
    /// </summary>
    public interface INotificationPresenter
    {
        event EventHandler Closed;

        void Show();
    }
}
