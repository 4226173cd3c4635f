/*
 * Debounces activity medal messages per TypeId through a lazily created, lock-guarded singleton.
 * Each ShowActivityNotification call publishes ActivityPrograssEvent at once, cancels any pending
 * timer for the same id and starts a new one-minute timer. Only a timer that expires without being
 * cancelled publishes ReciveMedalMsgEvent. CancelShowActivityNotification stops the pending timer
 * for an id, and a LogOutEvent clears ReadList.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Helper.NotificationWindow
{
    public class ActivityNotificationHelper
    {
        private static readonly object _lock = new object();
        private static ActivityNotificationHelper _instance;
        /// <summary>
        /// Holds one CancellationTokenSource per TypeId, replaced on each call, so cancellation
        /// always targets the latest timer.
        /// </summary>
        private Dictionary<int, CancellationTokenSource> _cancellationTokens;
        private static List<int> ReadList = new List<int>();

        private ActivityNotificationHelper()
        {
            _cancellationTokens = new Dictionary<int, CancellationTokenSource>();
            var events = ContainerLocator.Container.Resolve<IEventAggregator>();
            events.GetEvent<LogOutEvent>().Subscribe((e) =>
            {
                ReadList.Clear(); 
            });
        }

        public static ActivityNotificationHelper Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new ActivityNotificationHelper();
                    }
                    return _instance;
                }
            }
        }

        public void ShowActivityNotification(MedalMsgInfo medalmsginfo)
        {
            try
            {
                int id = medalmsginfo.TypeId;
                if (_cancellationTokens.ContainsKey(id))
                {
                    // Cancelling the previous timer restarts the minute. For example, calls for
                    // one id at 0 s and 30 s publish the medal message once, at 90 s, with the
                    // second call's info.
                    _cancellationTokens[id].Cancel();
                }
                else
                {
                    _cancellationTokens.Add(id, null);
                }
                var events = ContainerLocator.Container.Resolve<IEventAggregator>();
                events.GetEvent<ActivityPrograssEvent>().Publish(id);

                var cancelSource = new CancellationTokenSource();
                // Stored before the delay starts, so a later call or
                // CancelShowActivityNotification can cancel this timer. The same token also
                // cancels the continuation.
                _cancellationTokens[id] = cancelSource;
                // 等待1分钟之后不取消，则发布勋章消息
                Task.Delay(TimeSpan.FromMinutes(1), cancelSource.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        events.GetEvent<ReciveMedalMsgEvent>().Publish(medalmsginfo);
                    }
                }, cancelSource.Token);
            }
            catch (TaskCanceledException)
            {
                // ignored
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "ShowActivityNotification Fun Error:");
            }
        }

        public void CancelShowActivityNotification(int id)
        {
            try
            {
                // Ids that were never shown are ignored, and cancelling a timer that has already
                // finished has no effect.
                if (_cancellationTokens.ContainsKey(id))
                {
                    _cancellationTokens[id].Cancel();
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "CancelShowActivityNotification Fun Error:");
            }
        }
    }
}
