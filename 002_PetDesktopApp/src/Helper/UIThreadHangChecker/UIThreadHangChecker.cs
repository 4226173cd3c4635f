using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using Sentry;

namespace PetDesktopApp.Helper.UIThreadHangChecker
{
    /// <summary>
    /// UI 线程卡死检测: 每隔 2 秒往 UI 线程投递一个空操作，5 秒内未执行算卡死；卡死与恢复各上报一次
    /// </summary>
    public class UIThreadHangChecker : ContinuousWorker<UIThreadHangChecker>
    {
        private static readonly TimeSpan HangTimeout = TimeSpan.FromSeconds(5);

        public UIThreadHangChecker() : base(TimerType.TaskLoop, TimeSpan.FromSeconds(2))
        {
            _taskAction = CheckAsync;
        }

        private async Task CheckAsync()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return;
            }
            // The empty action is queued at Normal priority, so it completes only after the UI
            // thread works through earlier items.
            var ping = dispatcher.InvokeAsync(() => { }).Task;
            // If the ping has not completed within 5 s, this counts as a hang.
            if (await Task.WhenAny(ping, Task.Delay(HangTimeout)) == ping)
            {
                return;
            }
            // Timing starts only after the 5 s wait has already passed.
            var watch = Stopwatch.StartNew();
            SentrySdk.CaptureMessage("UI thread hang", SentryLevel.Warning);
            Report("hang", 0);
            // Waits here until the UI thread runs the ping, so one hang yields one "hang" report
            // and one "recover" report.
            await ping;
            // Adds back the 5 s already waited; for example, recovering 3 s later reports 8000 ms.
            Report("recover", (long)(HangTimeout + watch.Elapsed).TotalMilliseconds);
        }

        private static void Report(string status, long durationMs)
        {
            LogUtil.LogWarning($"UI thread {status}, {durationMs} ms");
            VolcDataRequestManager.Instance.Post(VolcEvents.UIThreadHangChange, new JObject { ["status"] = status, ["duration_ms"] = durationMs });
            DataReporter.TrackEvent(TrackEvents.UiThreadHangChange, new Dictionary<string, object> { ["status"] = status, ["duration_ms"] = durationMs });
        }
    }
}
