/*
 * Queues pop-up notifications by type and shows them one at a time. Event handlers and callers
 * push payloads through PushNotification, which enqueues under a lock and calls ShowNotification.
 * ShowNotification takes the next payload from the type with the highest numeric enum value,
 * builds a presenter, reports an exposure event and shows it. When a presenter closes, the busy
 * flag is cleared and the next payload is shown, so the queues drain in priority order. Reward
 * events update task payloads that are still waiting.
 */
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Views.NotificationWindow;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Assets.LanguageSourse;

namespace PetDesktopApp.Domain.Business.Notification
{
    /// <summary>
    /// 通知管理器
    /// </summary>
    public class NotificationDispatcher : Helper.SingletonBase<NotificationDispatcher>, INotificationDispatcher
    {
        /// <summary>
        /// True from the moment a presenter is chosen until its Closed event fires. While it is
        /// set, ShowNotification returns without showing anything.
        /// </summary>
        private bool _isDisplaying = false; // 是否正在展示
        /// <summary>
        /// Guards both the queues and _isDisplaying across pushes, close callbacks and reward
        /// events.
        /// </summary>
        private readonly object _lock = new object(); // 锁对象
        /// <summary>
        /// One FIFO queue per type, created on the first push. Every item under Task must be a
        /// WebSocketInfo, because the reward handlers cast items directly.
        /// </summary>
        public Dictionary<NotificationType, Queue<object>> _NotificationMetaDatas = new Dictionary<NotificationType, Queue<object>>();

        public NotificationDispatcher()
        {
            // Handlers are subscribed with ThreadOption.UIThread, so they run on the UI thread
            // where presenters are created.
            IEventAggregator eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
            //领取奖励后 刷新消息
            eventAggregator.GetEvent<RewardTaskList>().Subscribe(OnReciveRewardByTasks, ThreadOption.UIThread);
            eventAggregator.GetEvent<GetCoinFormTaskWeb>().Subscribe(OnReciveRewardByOneTask, ThreadOption.UIThread);
            //接收到任务完成推送
            eventAggregator.GetEvent<WebSocketTaskInform>().Subscribe(OnReciveTaskCompletePush, ThreadOption.UIThread);
            eventAggregator.GetEvent<ReciveMedalMsgEvent>().Subscribe(OnReciveMedalMsgPush, ThreadOption.UIThread);
        }

        private void OnReciveTaskCompletePush(WebSocketInfo webSocketInfo)
        {
            NotificationDispatcher.Instance.PushNotification(NotificationType.Task, webSocketInfo);
        }

        private void OnReciveMedalMsgPush(MedalMsgInfo medalmsginfo)
        {
            if (medalmsginfo == null)
            {
                return;
            }
            // MsgType 0 is queued as a medal; every other value goes to the activity-progress
            // queue.
            if (medalmsginfo.MsgType == 0)
            {
                this.PushNotification(NotificationType.Medal, medalmsginfo);
            }
            else
            {
                this.PushNotification(NotificationType.ActivityProgress, medalmsginfo);
            }
        }


        /// <summary>
        /// 退出登录时,清空缓存的通知
        /// </summary>
        public void Clear()
        {
            // Only queued payloads are dropped. A notification already on screen stays, and
            // _isDisplaying is unchanged.
            lock (_lock)
            {
                _NotificationMetaDatas.Clear();
            }
        }

        /// <summary>
        /// 收到奖励被领取的消息
        /// </summary>
        private void OnReciveRewardByTasks(string taskList)
        {
            lock (_lock)
            {
                // Only payloads still queued are updated; one already dequeued for display is not
                // touched. Matching searches taskList for the TaskID's text.
                if (_NotificationMetaDatas.TryGetValue(NotificationType.Task, out var taskQueue))
                {
                    foreach (var item in taskQueue)
                    {
                        WebSocketInfo wSocketinfo = (WebSocketInfo)item;
                        if (taskList.Contains(wSocketinfo.TaskID.ToString()))
                        {
                            wSocketinfo.received = 0;
                        }
                    }
                }
            }
        }

        private void OnReciveRewardByOneTask(int taskId)
        {
            lock (_lock)
            {
                // Same update as above, but matched by exact id for a single task.
                if (_NotificationMetaDatas.TryGetValue(NotificationType.Task, out var taskQueue))
                {
                    foreach (var item in taskQueue)
                    {
                        WebSocketInfo wSocketinfo = (WebSocketInfo)item;
                        if (wSocketinfo.TaskID == taskId)
                        {
                            wSocketinfo.received = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 发送通知
        /// </summary>
        public void PushNotification(NotificationType notifyType, object metaData)
        {
            lock (_lock)
            {
                if (!_NotificationMetaDatas.ContainsKey(notifyType))
                {
                    _NotificationMetaDatas[notifyType] = new Queue<object>();
                }
                _NotificationMetaDatas[notifyType].Enqueue(metaData);
            }
            // Called after the lock is released. ShowNotification takes the lock again and returns
            // at once if a notification is on screen.
            ShowNotification();
        }

        /// <summary>
        /// 根据优先级展示
        /// </summary>
        private void ShowNotification()
        {
            lock (_lock)
            {
                if (_isDisplaying)
                {
                    return;
                }
                NotificationType showNotificationType = NotificationType.Task;
                Object showMetaData = null;
                // Types are scanned from highest to lowest integer value, and the first non-empty
                // queue wins. For example, with items queued under values 1 and 3, the value-3
                // item is shown first and the value-1 item waits for the next close.
                foreach (var item in Enum.GetValues<NotificationType>().OrderByDescending(t => (int)t))
                {
                    if (_NotificationMetaDatas.TryGetValue(item, out var notificationData))
                    {
                        if (notificationData.TryDequeue(out var metaData))
                        {
                            showNotificationType = item;
                            showMetaData = metaData;
                            break;
                        }
                    }
                }
                // A dequeued null payload also ends the scan, but nothing is shown and the payload
                // is discarded.
                if (showMetaData != null)
                {
                    // The flag is set before the presenter is created, and Closed is attached
                    // before Show, so the close cannot be missed.
                    _isDisplaying = true;
                    INotificationPresenter notificationPresenter = CreateNotificationWnd(showNotificationType, showMetaData);
                    DataReporterNotificationExposure(showNotificationType, showMetaData);
                    notificationPresenter.Closed += OnNotificationWindowClosed;
                    notificationPresenter.Show();

                }
            }
        }

        private void OnNotificationWindowClosed(object? sender, EventArgs e)
        {
            // Clears the busy flag and detaches from the closed presenter. After the lock is
            // released, it shows the next queued payload.
            lock (_lock)
            {
                if (_isDisplaying)
                {
                    _isDisplaying = false;
                }
                (sender as INotificationPresenter).Closed -= OnNotificationWindowClosed; ;
            }
            ShowNotification();
        }

        private INotificationPresenter CreateNotificationWnd(NotificationType notificationType, object metaData)
        {
            // On the LZ product channel, one presenter type handles every notification type.
            // Otherwise each type maps to its own window, with ActivityProgress reusing
            // MedalNotification, and any other type throws.
            if (Helper.Config.ProductType == Helper.Config.ProductChannel.LZ)
            {
                return new Gardelor.LZNotificationPresenter(notificationType, metaData);
            }
            switch (notificationType)
            {
                case NotificationType.Message:
                    return new MsgNotification(metaData as string);

                case NotificationType.Task:
                    return new TaskNotifications(metaData as WebSocketInfo);

                case NotificationType.Medal:
                    return new MedalNotification(metaData as MedalMsgInfo);

                case NotificationType.ActivityProgress:
                    return new MedalNotification(metaData as MedalMsgInfo);
            }
            throw new Exception("未处理的通知类型");
        }

        private void DataReporterNotificationExposure(NotificationType notificationType, object metaData)
        {
            // Any exception while building or sending the report is caught and logged, so the
            // report does not stop the notification from being shown.
            try
            {
                Dictionary<string, object>? dic = new Dictionary<string, object>();
                switch (notificationType)
                {
                    case NotificationType.Message:
                        dic.Add("notify_type", "主动文字对话通知");
                        // A null or non-string payload falls back to the localized new-message
                        // text.
                        dic.Add("message_description", metaData as string ?? Language.you_recevice_a_new_message);
                        break;

                    case NotificationType.Task:
                        WebSocketInfo? metadata = metaData as WebSocketInfo;
                        // TaskType -2 is reported as a sign-in notice, -1 as a pending-task
                        // notice, and any other value as a task completion with its id. A Task
                        // payload that is not a WebSocketInfo sends an empty dictionary.
                        if (metadata != null)
                        {
                            if (metadata.TaskType == -2)
                            {
                                dic.Add("notify_type", "签到");
                            }
                            else if (metadata.TaskType == -1)
                            {
                                dic.Add("notify_type", "有任务待完成");
                            }
                            else
                            {
                                dic.Add("notify_type", "任务完成");
                                dic.Add("task_id", metadata.TaskID);
                            }
                        }
                        break;

                    case NotificationType.Medal:
                        dic.Add("notify_type", "勋章完成");
                        dic.Add("medal_id", (metaData as MedalMsgInfo).TypeId);
                        break;

                    case NotificationType.ActivityProgress:
                        dic.Add("notify_type", "活动弹窗");
                        dic.Add("medal_id", (metaData as MedalMsgInfo).TypeId);
                        break;

                    default:
                        throw new Exception("未处理的通知类型");
                }
                DataReporter.TrackEvent("NotifyExposure", dic, null);
            }
            catch
            {
                LogUtil.LogError("DataReporterNotification Error");
            }
        }
    }
}
