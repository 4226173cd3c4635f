/*
 * Tracks user presence for reporting. On login, on a run-mode change and at the start of each day
 * it sends launch events marked interactive or background and logged in or out. It publishes
 * in-process events at the start and the last second of each day. Every 20 minutes it uses the
 * last-input time to tell the server whether the computer is in use. A shared cancellation source
 * drives a restartable 30-minute countdown that reports continuous online time. A new day for a
 * logged-in user, or any power status other than monitor off, restarts that countdown, and monitor
 * off cancels it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.ActivityMonitor;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http.Login;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static PetDesktopApp.Domain.Model.Global;


namespace PetDesktopApp.Domain.Business.UserActiveTrack
{

    /// <summary>
    /// 用户活跃跟踪
    /// </summary>
    internal class UserActiveTracker : SingletonBase<UserActiveTracker>
    {
        /// <summary>
        /// Both the timer period of the interaction monitor and the idle threshold, so 20 minutes
        /// means 1,200,000 ms without input.
        /// </summary>
        private const int InteractionActiveIntervalMins = 20;
        /// <summary>
        /// Source for the pending 30-minute countdown. It is replaced on every restart and set to
        /// null when the monitor turns off, so a cancel reaches only the latest countdown.
        /// </summary>
        private CancellationTokenSource _cts30MinContinuousOnline;
        private ContinuousWorker _dailyActiveReporter;
        private ContinuousWorker _dailyEndReport;
        private ContinuousWorker _userInteractionActiveMonitor;
        /// <summary>
        /// Builds the three workers without starting them and subscribes UserDailyActivity to login
        /// events. If ContainerLocator.Container is null, the run-mode subscription is skipped.
        /// </summary>
        public UserActiveTracker()
        {
            // In UI mode each CrossDayActiveReport call ends by awaiting the time left until
            // midnight.
            _dailyActiveReporter = new ContinuousWorker(ContinuousWorker.TimerType.TaskLoop, TimeSpan.FromSeconds(1), CrossDayActiveReport);
            _dailyEndReport = new ContinuousWorker(ContinuousWorker.TimerType.TaskLoop, TimeSpan.FromSeconds(5), DailyEndReport);
            // Checks idle time once every 20 minutes, the same span used as the idle threshold.
            _userInteractionActiveMonitor = new ContinuousWorker(ContinuousWorker.TimerType.ThreadingTimer, TimeSpan.FromMinutes(InteractionActiveIntervalMins), InteractionActiveMonitor);
            //注册登录事件到进程内eventBus
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Subscribe(UserDailyActivity);
            //挂机模式切换时触发
            var container = ContainerLocator.Container;
            if (container == null) return;
            container.Resolve<IEventAggregator>()?.GetEvent<AppRunModeChangedEvent>().Subscribe((arg) => { UserDailyActivity(); });
        }

        public void StartDailyActiveTrack()
        {
            _dailyActiveReporter.Start();
            _dailyEndReport.Start();
        }

        public void StopDailyActiveTrack()
        {
            _dailyActiveReporter.Stop();
            _dailyEndReport.Stop();
        }

        public void StartInteractionActiveTrack()
        {
            _userInteractionActiveMonitor.Start();
        }

        public void StopInteractionActiveTrack()
        {
            _userInteractionActiveMonitor.Stop();
        }



        public void StartContinuousOnline30MinsTrack()
        {
            // Unsubscribing first keeps repeated Start calls from adding the handler twice, so one
            // power event triggers one restart.
            Global.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>().Unsubscribe(OnSystemPowerChanged);
            Global.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>().Subscribe(OnSystemPowerChanged);
            StartUserContinuousOnline30MinsTrack();
        }


        public void StopContinuousOnline30MinsTrack()
        {
            // Only the power subscription is removed; a countdown already started keeps running
            // and can still report.
            Global.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>().Unsubscribe(OnSystemPowerChanged);
        }

        /// <summary>
        /// Monitor off cancels the countdown and clears the source; every other status starts a
        /// fresh 30-minute countdown, replacing any pending one.
        /// </summary>
        private void OnSystemPowerChanged(SystemPowerStatus status)
        {
            switch (status)
            {
                case Helper.EventBus.SystemPowerStatus.Monitoroff:
                    _cts30MinContinuousOnline?.Cancel();
                    _cts30MinContinuousOnline = null;
                    break;
                default:
                    StartUserContinuousOnline30MinsTrack();
                    break;
            }

        }
        /// <summary>
        /// Sends one launch event to both DataReporter and VolcDataRequestManager. It is
        /// interactive when RunModel is Activity and background otherwise, with LoginStatus Logout
        /// for a null or empty token and Login otherwise. Being async void, it is never awaited by
        /// its callers.
        /// </summary>
        private async void UserDailyActivity()
        {
            await Task.Delay(TimeSpan.FromSeconds(1)); //point of use setting may be changed
            if (Global.RunModel == RunMode.Activity)
            {
                DataReporter.TrackEvent("UserAppLaunchByDayInteractive", new()
                {
                    { "LoginStatus", string.IsNullOrEmpty(Global.Token) ? "Logout" : "Login" }
                });

                VolcDataRequestManager.Instance.Post(VolcEvents.UserAppLaunchByDayInteractive, new JObject()
                {
                    ["LoginStatus"] = string.IsNullOrEmpty(Global.Token) ? "Logout" : "Login"
                });

            }
            else
            {
                DataReporter.TrackEvent("UserAppLaunchByDayBackground",
                                        new() { { "LoginStatus", string.IsNullOrEmpty(Global.Token) ? "Logout" : "Login" } });
                VolcDataRequestManager.Instance.Post(VolcEvents.UserAppLaunchByDayBackground, new JObject()
                {
                    ["LoginStatus"] = string.IsNullOrEmpty(Global.Token) ? "Logout" : "Login"
                });
            }
        }

        /// <summary>
        /// The interactive or background launch event goes out on every call. The app-by-day event,
        /// CrossDayActiveEvent and the countdown restart happen only in UI mode.
        /// </summary>
        private async Task CrossDayActiveReport()
        {
            UserDailyActivity();
            if (!CommonHelper.IsUIMode()) return;
            LogUtil.LogInfo("TIMETONEXTDAY:" + (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds.ToString());
            DataReporter.TrackEvent("AppLaunchByDay", null);
            VolcDataRequestManager.Instance.Post(VolcEvents.App_BY_DAY_LAUNCH);
            ContainerLocator.Container.Resolve<IEventAggregator>()
                                 .GetEvent<CrossDayActiveEvent>()
                                 .Publish();

            // A logged-in user gets a new 30-minute countdown at the start of each day.
            if (!string.IsNullOrEmpty(Global.Token))
            {
                StartUserContinuousOnline30MinsTrack();
            }

            // Waits until midnight; at 23:00 this is 3,600,000 ms, and even a full day of
            // 86,400,000 ms fits in an int.
            await Task.Delay(Convert.ToInt32((DateTime.Today.AddDays(1) - DateTime.Now).TotalMilliseconds));
        }
        /// <summary>
        /// 在当天结束时触发
        /// </summary>
        /// <returns></returns>
        private async Task DailyEndReport()
        {
            if (!CommonHelper.IsUIMode()) return;
            var tomorrowMoment = DateTime.Today.AddDays(1);
            // Delay to 23:59:59 of the current day; at 22:00:00 that is 7,199,000 ms.
            await Task.Delay(Convert.ToInt32((tomorrowMoment.AddSeconds(-1) - DateTime.Now).TotalMilliseconds));
            ContainerLocator.Container.Resolve<IEventAggregator>()
                                    .GetEvent<DailyEndEvent>()
                                    .Publish();
        }

        /// <summary>
        /// 用户连续在线30分钟反馈
        /// </summary>
        private void StartUserContinuousOnline30MinsTrack()
        {

            // The try covers only creating the delay and scheduling the continuation; the awaited
            // report inside runs later, outside these catch blocks.
            try
            {
                // Cancelling the previous source drops any countdown in progress. Overlapping
                // restarts therefore leave one pending report, due 30 minutes after the latest
                // restart.
                _cts30MinContinuousOnline?.Cancel();
                _cts30MinContinuousOnline = new CancellationTokenSource();
                // Passing the token to ContinueWith as well means a cancel before the delay ends
                // skips the report entirely.
                Task.Delay(TimeSpan.FromMinutes(30), _cts30MinContinuousOnline.Token)
                    .ContinueWith(async t =>
                    {
                        if (!t.IsCanceled)
                        {
                            LogUtil.LogInfo("ReportActive30Minutes");
                            var result = await User.ReportUserAction(User.UserActionType.ReportActive30Minutes
                                                             , Global.CurrentCharaterId.ToString()
                                                             , null
                                                             , (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                            // A non-zero ErrorCode is sent as a failure event with the code and
                            // message joined into msg; success sends nothing further.
                            if (result.ErrorCode != 0)
                            {
                                string errmsg = $"ReportActive30Minutes Failure：{result.ErrorCode},{result.ErrorMessage}";
                                VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject()
                                {
                                    ["report_type"] = User.UserActionType.ReportActive30Minutes.ToString(),
                                    ["msg"] = errmsg,
                                });
                            }
                        }

                    }, _cts30MinContinuousOnline.Token);


            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "StartUserContinuousOnline30MinsTrack Error:");
            }

        }

        enum ActivityStatus
        {
            None,//默认状态，未初始化
            Activity,//设备有交互
            UnActivity,//设备无交互
        }
        /// <summary>
        /// Last state the server accepted. It starts at None, so the first check reports either in
        /// use or not in use, and after that a state is sent only when it changes.
        /// </summary>
        ActivityStatus _interactionActiveStatus { get; set; }
        /// <summary>
        /// 用户有交互-交互监控
        /// </summary>
        private async void InteractionActiveMonitor()
        {
            // Nothing is reported while logged out, and the status is left unchanged.
            if (string.IsNullOrEmpty(Global.Token)) return;
            var idleTime = GetIdleTime();
            PetService.Http.HttpBaseResponse<PetService.Http.Activity.NullResponse> result = null;
            // Idle time at or past 20 minutes reports not in use once. For example, 1,500,000 ms
            // idle with status Activity sends ReportComputerNotInUse, and later checks stay quiet
            // until input resumes.
            if (idleTime >= Convert.ToUInt32(TimeSpan.FromMinutes(InteractionActiveIntervalMins).TotalMilliseconds)
                      && _interactionActiveStatus != ActivityStatus.UnActivity)
            {
                result = await User.ReportUserAction(User.UserActionType.ReportComputerNotInUse
                                                                             , Global.CurrentCharaterId.ToString()
                                                                             , null
                                                                             , (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());

                // Status changes only on success, so a failed report is retried on the next tick.
                if (result?.ErrorCode == 0)
                {
                    _interactionActiveStatus = ActivityStatus.UnActivity;
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject()
                    {
                        ["report_type"] = User.UserActionType.ReportComputerNotInUse.ToString(),
                        ["code"] = result.ErrorCode,
                        ["msg"] = result.ErrorMessage
                    });
                }
                // Returning here keeps the in-use branch from also being checked on the same tick.
                return;
            }

            // Idle time under the threshold reports in use once after the status was None or
            // UnActivity.
            if (idleTime < Convert.ToUInt32(TimeSpan.FromMinutes(InteractionActiveIntervalMins).TotalMilliseconds)
                      && _interactionActiveStatus != ActivityStatus.Activity)
            {
                result = await User.ReportUserAction(User.UserActionType.ReportComputerInUse
                                                                             , Global.CurrentCharaterId.ToString()
                                                                             , null
                                                                             , (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                if (result?.ErrorCode == 0)
                {
                    _interactionActiveStatus = ActivityStatus.Activity;
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject()
                    {
                        ["report_type"] = User.UserActionType.ReportComputerInUse.ToString(),
                        ["code"] = result.ErrorCode,
                        ["msg"] = result.ErrorMessage
                    });
                }

            }

        }

        /// <summary>
        /// Milliseconds since the last input in the session, from GetLastInputInfo. It returns 0 if
        /// that call fails, which the monitor treats as in use.
        /// </summary>
        internal static uint GetIdleTime()
        {
            ActivityMonitorHelper.LASTINPUTINFO vLastInputInfo = new ActivityMonitorHelper.LASTINPUTINFO();
            // GetLastInputInfo requires cbSize to be set to the structure size before the call.
            vLastInputInfo.cbSize = (uint)Marshal.SizeOf(vLastInputInfo);
            vLastInputInfo.dwTime = 0;
            uint vIdleTime = 0;

            if (ActivityMonitorHelper.GetLastInputInfo(ref vLastInputInfo))
            {
                uint vLastInputTick = vLastInputInfo.dwTime;
                // Unsigned subtraction of two 32-bit tick counts gives the correct span even after
                // the counter wraps. For example, a TickCount of 5,000,000 and a dwTime of
                // 4,400,000 give 600,000 ms, which is ten minutes.
                vIdleTime = (uint)Environment.TickCount - vLastInputTick;
            }
            return vIdleTime;
        }




    }
}
