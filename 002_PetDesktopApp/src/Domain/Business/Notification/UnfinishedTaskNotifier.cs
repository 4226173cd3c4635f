/*
 * Pushes a generic "unfinished tasks" notification five minutes after a login, a day change or a
 * system resume. After the wait it checks the token again, fetches the task list and inspects only
 * the first task type. If any item there has CurrentStep different from TotleStep, it pushes a
 * Task notification whose ids are all -1. Every trigger cancels the pending wait and starts a new
 * one, so several triggers within five minutes lead to one request after the last. A non-Resume
 * power event cancels the pending wait without starting another. A failed response, or one with no
 * task types, is reported to VolcDataRequestManager and logged.
 */
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http.TaskList;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp.Domain.Business.Notification;

public class UnfinishedTaskNotifier : INotificationActiveNotifier
{
    private readonly INotificationDispatcher _notificationPresenter;
    /// <summary>
    /// Owns the pending five-minute wait; it is replaced on each trigger and set to null on
    /// non-Resume power events.
    /// </summary>
    private CancellationTokenSource _tskCts;

    public UnfinishedTaskNotifier(INotificationDispatcher notificationPresenter)
    {
        _notificationPresenter = notificationPresenter;
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Subscribe(OnLogin);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CrossDayActiveEvent>().Subscribe(OnCrossDayActive);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>().Subscribe(OnSystemPowerChanged);
    }


    private void OnLogin()
    {
        ShowUserUnFinishedTaskNotification();
    }

    private void OnCrossDayActive()
    {
        ShowUserUnFinishedTaskNotification();
    }

    private void OnSystemPowerChanged(SystemPowerStatus status)
    {
        if (status == SystemPowerStatus.Resume)
        {
            ShowUserUnFinishedTaskNotification();
            return;
        }

        // Cancelling here makes the pending wait end as canceled, so no request is sent after a
        // suspend or lock.
        _tskCts?.Cancel();
        _tskCts = null;
    }

    private async void ShowUserUnFinishedTaskNotification()
    {
        try
        {
            // Returns before touching the token source, so an already pending wait stays in place
            // when a trigger is skipped this way.
            if (string.IsNullOrEmpty(Global.Token) || Global.RunModel == RunMode.Background || Global.SystemPowerStatus == SystemPowerStatus.Lock)
            {
                return;
            }

            // Cancelling the previous source first means login followed by a day change a minute
            // later gives one request, five minutes after the day change.
            _tskCts?.Cancel();
            _tskCts = new CancellationTokenSource();

            // The continuation gets the same token, so cancelling during the delay cancels the
            // continuation task too; awaiting it then throws the TaskCanceledException caught
            // below.
            await Task.Delay(TimeSpan.FromMinutes(5), _tskCts.Token).ContinueWith(async t =>
            {
                // The token is checked again because the user may have logged out during the five
                // minutes.
                if (t.IsCanceled || string.IsNullOrEmpty(Global.Token))
                {
                    return;
                }

                var result = await TaskListRequest.GetTaskInfo();
                if (result.ErrorCode == 0 && result?.Data?.TaskTypes?.FirstOrDefault() is not null)
                {
                    // Example: an item at CurrentStep 2 of TotleStep 3 is enough to push the
                    // notification; items all at their last step push nothing.
                    if (result.Data.TaskTypes[0].TaskItems?.Any(x => x.CurrentStep != x.TotleStep) == true)
                    {
                        Application.Current?.Dispatcher?.Invoke(() =>
                        {
                            _notificationPresenter?.PushNotification(NotificationType.Task, new WebSocketInfo()
                            {
                                TaskID = -1,
                                TaskType = -1,
                                UserTaskID = -1,
                                TaskIcon = string.Empty,
                                TaskTitle = string.Empty,
                                TaskCoins = 0,
                                TaskExp = 0,
                                received = 1
                            });
                        });
                    }
                }
                else
                {
                    // Also reached when ErrorCode is 0 but TaskTypes is null or empty.
                    var errorInfo = new JObject()
                    {
                        { "errorCode", result?.ErrorCode },
                        { "errormsg", result?.ErrorMessage }
                    };
                    errorInfo["info"] = result?.Data?.TaskTypes?.ToString();
                    VolcDataRequestManager.Instance.Post(VolcEvents.TASK_LISTREQUEST_ERROE, errorInfo);

                    LogUtil.LogError("request Task List failed,TaskList is null!");
                }
            }, _tskCts.Token);
        }
        catch (TaskCanceledException) { }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "ShowUserUnFinishedTaskNotification Error:");
        }
    }
}
