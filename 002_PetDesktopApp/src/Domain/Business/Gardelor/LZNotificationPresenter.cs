/*
 * Shows one native notification for a notification type and its metadata, then closes it on a
 * timeout or on a user action. The static constructor maps each notification type to a concrete
 * handler type found by scanning loaded assemblies for a marking attribute. Show creates the
 * matching handler with the metadata, gives it a process-wide id, builds its display info and
 * hands that to the native call. Callbacks arrive as JSON through an event-aggregator subscription
 * taken in the constructor and are matched by that id. Any of these outcomes leads to Close, which
 * runs once: it unsubscribes, raises Closed, cancels the timer and frees the GC handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Domain.Business.Gardelor.LZNotificationHandle;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using Prism.Ioc;

namespace PetDesktopApp.Domain.Business.Gardelor;

internal class LZNotificationPresenter : INotificationPresenter
{
    #region Fild

    /// <summary>
    /// The timer in Show waits this plus half a second, so 10.5 s, before closing on its own.
    /// </summary>
    public const int DurationSeconds = 10; // 通知展示时长

    public event EventHandler Closed;

    private object metaData;
    /// <summary>
    /// 0 while open; the first Close sets it to 1 through Interlocked.Exchange.
    /// </summary>
    private int isClosed;
    /// <summary>
    /// Shared by all instances and advanced with Interlocked.Increment, so the first shown
    /// notification gets 1 and the next gets 2.
    /// </summary>
    private static uint g_uniqId; //通知的唯一标识

    private readonly NotificationType notificationType;
    private CancellationTokenSource cts;
    private ILZNotificationHandler lzNotificationHandler;
    /// <summary>
    /// Keeps this presenter from being collected between construction and Close, which frees it.
    /// </summary>
    private GCHandle gcHandle;

    static readonly Dictionary<NotificationType, Type> notificationHandlerMap;

    static LZNotificationPresenter()
    {
        // Calls GetTypes on every assembly loaded when the class is first used, so assemblies
        // loaded later are not seen.
        var candidate = from type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
            where typeof(ILZNotificationHandler).IsAssignableFrom(type) && !type.IsAbstract
            select type
            ;

        notificationHandlerMap = new Dictionary<NotificationType, Type>();
        foreach (var type in candidate)
        {
            var attr = Attribute.GetCustomAttribute(element: type, attributeType: typeof(LZConcreteNotificationAttribute)) as LZConcreteNotificationAttribute;
            if (attr != null)
            {
                // If two handler types name the same notification type, the one enumerated last
                // replaces the earlier one.
                notificationHandlerMap[attr.NotificationType] = type;
            }
        }
    }

    #endregion
    #region Ctor
    public LZNotificationPresenter(NotificationType ntype, object metaData)
    {
        notificationType = ntype;
        this.metaData = metaData;

        var container = ContainerLocator.Container;
        // Every presenter receives every callback published on this event, and
        // OnLZNotificationCallback filters them by uniqId.
        container.Resolve<Prism.Events.IEventAggregator>().GetEvent<GardelorNotificationCallbackEvent>().Subscribe(OnLZNotificationCallback);

        gcHandle = GCHandle.Alloc(this);
    }
    #endregion
    #region Action
    public void Show()
    {
        // Each failure path below calls Close, so the subscription and the GC handle are released
        // and Closed still fires.
        if (!notificationHandlerMap.ContainsKey(notificationType))
        {
            LogUtil.LogError($"未实现的消息类型:{notificationType}");
            Close();
            return;
        }

        // The handler type needs a constructor that accepts the metadata object, or Activator
        // throws.
        lzNotificationHandler = Activator.CreateInstance(notificationHandlerMap[notificationType], metaData) as ILZNotificationHandler;
        if (lzNotificationHandler == null)
        {
            Close();
            return;
        }

        // The id is set before the display info is produced, and the callback filter later
        // compares incoming ids against it.
        lzNotificationHandler.UniqId = Interlocked.Increment(ref g_uniqId);

        var info = lzNotificationHandler.ProductConcreteLZNotificationDisplayInfo();
        if (info == null)
        {
            Close();
            return;
        }

        var isSuccess = LZNativeCall.ShowNotification(info);
        if (!isSuccess)
        {
            Close();
            return;
        }

        lzNotificationHandler.OnDisplay();
        //延时十秒关闭
        cts = new CancellationTokenSource();
        // OnlyOnRanToCompletion skips this continuation when Close cancelled the token first, so
        // the "no click" report goes out only on a real timeout.
        Task.Delay(TimeSpan.FromSeconds(DurationSeconds + 0.5), cts.Token).ContinueWith(t =>
        {
            Close();
            DataReporterNotificationResualt("无点击事件");
        }, TaskContinuationOptions.OnlyOnRanToCompletion);
    }

    /// <summary>
    /// Any exception here, including the one thrown for an unlisted type, is caught and only
    /// logged, so reporting cannot stop the closing flow.
    /// </summary>
    private void DataReporterNotificationResualt(string action)
    {
        try
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            switch (notificationType)
            {
                case NotificationType.Message:
                    properties.Add("from_page", "主动文字对话通知");
                    properties.Add("message_description", (metaData as string) ?? Language.you_recevice_a_new_message);
                    break;
                case NotificationType.Task:
                    var webSocketInfo = metaData as WebSocketInfo;
                    if (webSocketInfo != null)
                    {
                        // TaskType -2 is reported as check-in and -1 as pending tasks. Any other
                        // value is reported as a completed task together with its id.
                        if (webSocketInfo.TaskType == -2)
                        {
                            properties.Add("from_page", "签到弹窗");
                            properties.Add("button_type", "签到");
                        }
                        else if (webSocketInfo.TaskType == -1)
                        {
                            properties.Add("from_page", "有任务待完成通知");
                            properties.Add("button_type", "查看任务");
                        }
                        else
                        {
                            properties.Add("from_page", "任务完成");
                            properties.Add("button_type", "领取");
                            properties.Add("task_id", webSocketInfo.TaskID);
                        }
                    }
                    break;
                case NotificationType.Medal:
                    properties.Add("from_page", "勋章完成");
                    properties.Add("button_type", "立即查看");
                    properties.Add("medal_id", (metaData as MedalMsgInfo).TypeId);
                    break;
                case NotificationType.ActivityProgress:
                    properties.Add("from_page", "活动弹窗");
                    properties.Add("button_type", "立即查看");
                    properties.Add("operation_message_id", (metaData as MedalMsgInfo).TypeId);
                    break;
                default:
                    throw new Exception("未处理的通知类型");

            }
            // Records which path closed the notification: the timeout or one of the three user
            // actions.
            properties.Add("click_type", action);
            DataReporter.TrackEvent("ClaimButtonClick", properties);
        }
        catch
        {
            LogUtil.LogError("DataReporterNotification Error");
        }

    }

    private void OnLZNotificationCallback(string info)
    {
        try
        {
            // The payload is JSON carrying an Action and a Data object.
            var nvalue = JsonSerializer.Deserialize<NotifyValue>(info);
            if (nvalue == null)
            {
                return;
            }

            var data = (JsonElement)nvalue.Data;
            // A payload without uniqId is not filtered, so it closes this presenter whatever its
            // id.
            if (data.TryGetProperty(propertyName: "uniqId", out var uniqId))
            {
                // If no handler was created, the null comparison never matches, so any payload
                // that carries an id is ignored.
                if (uniqId.GetUInt32() != lzNotificationHandler?.UniqId)
                {
                    return;
                }
            }

            // Closing first cancels the timeout, so the timeout report is not sent as well.
            Close();

            // An Action outside these three cases still closes the notification, but nothing is
            // reported and no handler method is called.
            switch (nvalue.Action)
            {
                case LZNotificationActionType.close:
                    DataReporterNotificationResualt("点击关闭按钮");
                    lzNotificationHandler?.OnClickClose();
                    break;
                case LZNotificationActionType.click_button:
                    DataReporterNotificationResualt("点击按钮");
                    lzNotificationHandler?.OnClickButton();
                    break;
                case LZNotificationActionType.click_blank:
                    DataReporterNotificationResualt("点击空白区域");
                    lzNotificationHandler?.OnClickBlank();
                    break;
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, $"处理Gardelor通知回调失败");
        }
    }

    private void Close()
    {
        // The timer thread and the callback can both get here; only the caller that swaps 0 to 1
        // goes on.
        if (Interlocked.Exchange(location1: ref isClosed, value: 1) == 1)
        {
            return;
        }

        try
        {
            var container = ContainerLocator.Container;
            if (container is not null)
            {
                container.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<GardelorNotificationCallbackEvent>()?.Unsubscribe(OnLZNotificationCallback);
            }

            // Raised before the timer is cancelled, with null passed as the EventArgs.
            Closed?.Invoke(sender: this, e: null);
            cts?.Cancel();
        }
        finally
        {
            // The handle is freed even if unsubscribing or a Closed subscriber throws.
            if (gcHandle.IsAllocated)
            {
                gcHandle.Free();
            }
        }
    }

    #endregion
}
