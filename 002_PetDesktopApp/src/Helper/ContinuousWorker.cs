using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 按间隔反复执行 _taskAction (Action 或 Func&lt;Task&gt;)；上一次未完成时跳过本次；可停止后再启动
    /// </summary>
    public class ContinuousWorker
    {
        /// <summary>
        /// TaskLoop runs right away. Both timer types first fire only after one interval.
        /// </summary>
        public enum TimerType
        {
            /// <summary>立即执行一次，完成后等待间隔再执行</summary>
            TaskLoop,
            /// <summary>System.Threading.Timer，每隔间隔触发</summary>
            ThreadingTimer,
            /// <summary>System.Timers.Timer，每隔间隔触发</summary>
            SystemTimer,
        }

        private readonly TimerType _timerType;
        private readonly TimeSpan _interval;
        protected Delegate _taskAction;
        private CancellationTokenSource _cts;
        private IDisposable _timer;
        /// <summary>
        /// This is a 0/1 flag set with Interlocked, so overlapping triggers from timer threads skip
        /// instead of queueing.
        /// </summary>
        private int _running;

        public ContinuousWorker(TimerType timerType, TimeSpan interval, Delegate taskAction = null)
        {
            _timerType = timerType;
            _interval = interval;
            _taskAction = taskAction;
        }

        public void Start()
        {
            lock (this)
            {
                // Start is a no-op while a run is active; Stop must come first.
                if (_cts != null)
                {
                    return;
                }
                _cts = new CancellationTokenSource();
                var token = _cts.Token;
                switch (_timerType)
                {
                    case TimerType.TaskLoop:
                        // The loop captures its own token. After Stop and Start, the old loop sees
                        // its cancelled token and exits, so loops never double.
                        Task.Run(async () =>
                        {
                            while (!token.IsCancellationRequested)
                            {
                                await RunOnce();
                                // WhenAny swallows the cancellation from Delay; the loop then ends
                                // at the token check.
                                await Task.WhenAny(Task.Delay(_interval, token));
                            }
                        });
                        break;
                    case TimerType.ThreadingTimer:
                        // The task is discarded on purpose; RunOnce logs its own exceptions.
                        _timer = new Timer(_ => _ = RunOnce(), null, _interval, _interval);
                        break;
                    default:
                        // Interval is in milliseconds and must be greater than 0, or the timer
                        // constructor throws.
                        var timer = new System.Timers.Timer(_interval.TotalMilliseconds);
                        timer.Elapsed += (s, e) => _ = RunOnce();
                        timer.Start();
                        _timer = timer;
                        break;
                }
            }
        }

        public void Stop()
        {
            lock (this)
            {
                _cts?.Cancel();
                _cts = null;
                _timer?.Dispose();
                _timer = null;
            }
        }

        private async Task RunOnce()
        {
            // Also guards across a restart: a run still in flight from before Stop makes the new
            // first run skip.
            if (Interlocked.Exchange(ref _running, 1) == 1)
            {
                return;
            }
            try
            {
                // Delegates other than Func<Task> or Action, or null, do nothing.
                if (_taskAction is Func<Task> func)
                {
                    await func();
                }
                else
                {
                    (_taskAction as Action)?.Invoke();
                }
            }
            catch (Exception ex)
            {
                // GetType gives the subclass name in the log.
                LogUtil.LogError(ex, $"{GetType().Name} task failed");
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        }
    }
}
