/*
 * Pushes a daily check-in notification when the user logs in, when a new day becomes active, or
 * when the system resumes. It does this only if a login token exists, the notifier is active and
 * the product channel is not sydavik. It then requests the sign-in popup data and goes on only
 * when the request succeeded and the server marks this as today's first request. The first goods
 * entry not yet signed in is pushed as a Task notification on the UI dispatcher. Power events
 * other than Resume clear the active flag, which suppresses all three triggers until the next
 * Resume.
 */
using PetClient.Helper;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetService.Http.TaskList;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp.Domain.Business.Notification;

public class DailyCheckInTaskNotifier : INotificationActiveNotifier
{
    private readonly INotificationDispatcher _notificationPresenter;
    /// <summary>
    /// Cleared by every non-Resume power event and set again on Resume; while it is false, login
    /// and cross-day events show nothing.
    /// </summary>
    private bool isActive = true;

    public DailyCheckInTaskNotifier(INotificationDispatcher notificationPresenter)
    {
        _notificationPresenter = notificationPresenter;
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Subscribe(OnLogin);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CrossDayActiveEvent>().Subscribe(OnCrossDayActive);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>().Subscribe(OnSystemPowerChanged);
    }


    private void OnLogin()
    {
        ShowDailyCheckInTaskNotification();
    }

    private void OnCrossDayActive()
    {
        ShowDailyCheckInTaskNotification();
    }

    private void OnSystemPowerChanged(SystemPowerStatus status)
    {
        // Resume sets the flag before showing, so the check inside
        // ShowDailyCheckInTaskNotification passes for this call.
        if (status == SystemPowerStatus.Resume)
        {
            isActive = true;
            ShowDailyCheckInTaskNotification();
            return;
        }

        isActive = false;
    }

    private async void ShowDailyCheckInTaskNotification()
    {
        if (!string.IsNullOrEmpty(Global.Token) && isActive && Config.ProductType != Config.ProductChannel.sydavik)
        {
            var result = await TaskListRequest.GetTaskPopupSignin();
            if (result?.ErrorCode == 0)
            {
                var isTodayFirstRequest = result.Data.TodayFirstRequest;
                if (isTodayFirstRequest.GetValueOrDefault())
                {
                    // A null DaySignin defaults to true and counts as signed in, so only entries
                    // explicitly false are picked; with no goods or no such entry nothing is
                    // pushed.
                    var dailyCheckInGoodsInfo = result.Data.Goods?.FirstOrDefault(x => !x.DaySignin.GetValueOrDefault(true));

                    if (dailyCheckInGoodsInfo != null)
                    {
                        // Invoke runs the push synchronously on the application's dispatcher
                        // thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // TaskID carries the goods entry's day number and TaskCoins its count.
                            _notificationPresenter?.PushNotification(NotificationType.Task, new WebSocketInfo()
                            {
                                TaskID = dailyCheckInGoodsInfo.Day.GetValueOrDefault(),
                                TaskType = -2,//用于标识签到task样式
                                UserTaskID = -2,
                                TaskIcon = string.Empty,
                                TaskTitle = string.Empty,
                                TaskCoins = dailyCheckInGoodsInfo.Count.GetValueOrDefault(),
                                TaskExp = 0,
                                received = 1
                            });
                        });
                    }
                }
            }
        }
    }
}
