/*
 * Wraps a SensorsAnalytics client so the rest of the app can report events and user-profile
 * changes without touching the SDK directly. Init must run first: it builds the consumer and
 * client and registers common properties that go with every event. Each Track/Set call goes
 * through PreprocessProperties, which picks the distinct id and turns unsupported values into
 * JSON, and then through SafeExcute, which refuses work once Dispose has started. The isDisposed
 * flag and the countDown in-flight counter are shared between SafeExcute and Dispose, so a
 * disposing thread can wait briefly for calls already under way.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Extend;
using PetDesktopApp.Helper.Volc;
using PetDesktopApp.Helper.Volc.data;
using SensorsData.Analytics;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;

namespace PetDesktopApp.Helper.DataReport
{
    class SensorsDataTracker : IDisposable
    {
        SensorsAnalytics sa;
        string deviceId = "";
        public string uid = "";
        /// <summary>
        /// Receives SafeExcute's "closed" failures; the consumer built in Init gets its own new
        /// OnFailedCallback instead.
        /// </summary>
        ICallback failCallBack;
        /// <summary>
        /// Flag kept as a long so Interlocked can read and swap it: 0 while open, 1 once Dispose
        /// has begun.
        /// </summary>
        private long isDisposed = 0;
        /// <summary>
        /// Number of SafeExcute calls currently running their action; Dispose waits for it to reach
        /// 0.
        /// </summary>
        private long countDown = 0;

        public void Init(string deviceId,string serverUrl, ICallback failCallBack,string localLogFilePath, Dictionary<string, object> predefinedCommonProperties)
        {
            this.deviceId = deviceId;
            this.failCallBack = failCallBack;
            IConsumer consumer = new NewClientConsumer(serverUrl,localLogFilePath, 10, 5 * 60 * 1000, new OnFailedCallback(), ScheduledStyle.Scheduled, 1000);
            sa = new SensorsAnalytics(consumer, false);
            Dictionary<string, object> rowDict = PreprocessProperties(predefinedCommonProperties).Item2;
            // PreprocessProperties always adds $is_login_id, so it is removed here; otherwise
            // every event would carry the value fixed at Init time.
            rowDict.Remove("$is_login_id");
            sa.RegisterSuperPropperties(rowDict);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> props,Func<string> customDistinctIdFun = null)
        {
            this.SafeExcute(()=>
            {
                var result = PreprocessProperties(props, customDistinctIdFun);
                string distinctId = result.Item1;
                Dictionary<string, object> rowDict = result.Item2;
                sa.Track(distinctId, eventName, rowDict);
            });
        }

        public void TrackSignUp(string uid)
        {
            this.SafeExcute(()=>
            {
                // uid is set before the SDK call, so every later event and profile call uses uid
                // as its distinct id and sends $is_login_id true.
                this.uid= uid;
                sa.TrackSignUp(uid, deviceId);
            });
        }


        public void SetUserProfile(Dictionary<string, object> props)
        {
            this.SafeExcute(()=>
            {
                var result = PreprocessProperties(props);
                string distinctId = result.Item1;
                Dictionary<string, object> rowDict = result.Item2;
                sa.ProfileSet(distinctId, rowDict);
            });
        }
        public void SetUserProfileOnce(Dictionary<string, object> props)
        {
            this.SafeExcute(()=>
            {
                var result = PreprocessProperties(props);
                string distinctId = result.Item1;
                Dictionary<string, object> rowDict = result.Item2;
                sa.ProfileSetOnce(distinctId, rowDict);
            });
        }
        public void SetUserProfileIncrement(Dictionary<string, object> props)
        {
            this.SafeExcute(()=>
            {
                var result = PreprocessProperties(props);
                string distinctId = result.Item1;
                Dictionary<string, object> rowDict = result.Item2;
                sa.ProfileIncrement(distinctId, rowDict);
            });
        }
        public void SetUserProfileAppend(Dictionary<string, object> props)
        {
            this.SafeExcute(()=>
            {
                var result = PreprocessProperties(props);
                string distinctId = result.Item1;
                Dictionary<string, object> rowDict = result.Item2;
                sa.ProfileAppend(distinctId, rowDict);
            });
        }

        //预处理属性
        (string, Dictionary<string, object>) PreprocessProperties(Dictionary<string, object> props, Func<string> customDistinctIdFun = null)
        {
            //$is_login_id
            string distinctId = string.IsNullOrEmpty(uid) ? this.deviceId : uid;
            if (customDistinctIdFun != null)
            {
                distinctId = customDistinctIdFun();
            }
            bool is_login_id = !string.IsNullOrEmpty(uid);
            Dictionary<string, object> rowDict = new Dictionary<string, object>();
            if (props != null)
            {
                foreach (var kv in props)
                {
                    // Supported values pass unchanged; anything else, such as a List<int> or a
                    // dictionary, is sent as its ToJson string.
                    rowDict.Add(kv.Key, IsValidPropertyType((kv.Value)) ? kv.Value : kv.Value.ToJson());
                }
            }
            // Set after the copy loop, so any $is_login_id the caller supplied is overwritten.
            rowDict["$is_login_id"] = is_login_id;
            return (distinctId, rowDict);
        }


        private bool IsNumber(object value)
        {
            return value is SByte
                    || value is Int16
                    || value is Int32
                    || value is Int64
                    || value is Byte
                    || value is UInt16
                    || value is UInt32
                    || value is UInt64
                    || value is Decimal
                    || value is Single
                    || value is float
                    || value is double;
        }

        private bool IsValidPropertyType(object value)
        {
            return IsNumber(value)
                   || value is string
                   || value is DateTime
                   || value is bool
                   || value is List<string>;
        }

        /// <summary>
        /// 是否已经关闭神策上报，关闭后继续调用会抛异常，外部会自动捕获，导致有几个线程同时调用关闭的时候会造成异常。
        /// </summary>
        private void SafeExcute(Action action)
        {
            if (Interlocked.Read(ref isDisposed) == 1)
            {
                failCallBack.OnFailed(new FailedData(FailedData.TYPE_OTHER_ERROR, "the sensorsAnalytics was closed"));
                return;
            }
            // The increment comes before the second check: Dispose sets the flag first and then
            // waits on the counter, so either this thread sees the flag or Dispose sees the count.
            Interlocked.Increment(ref countDown);
            try
            {
                if (Interlocked.Read(ref isDisposed) == 1)
                {
                    failCallBack.OnFailed(new FailedData(FailedData.TYPE_OTHER_ERROR, "the sensorsAnalytics was closed"));
                    return;
                }
                action();
            }
            finally
            {
                Interlocked.Decrement(ref countDown);
            }
        }

        public void Flush()
        {
            // Not routed through SafeExcute, so it still reaches the SDK after Dispose.
            this.sa.Flush();
        }
        public void Dispose()
        {
            //已经关闭避免重复关闭，另外close后再外部继续上报会导致异常
            if (Interlocked.CompareExchange(ref this.isDisposed, 1, 0) == 1)
            {
                return;
            }
            //等待还未进入dispose的线程执行结束，防止dispose的时候还在上报中
            int loopCount = 0;
            SpinWait spinWait = default;
            // Waits at most 50 SpinOnce rounds, then flushes and shuts down even if a call is
            // still in flight.
            while (Interlocked.Read(ref this.countDown) > 0 && loopCount < 50)
            {
                spinWait.SpinOnce();
                loopCount++;
            }
            sa.Flush();
            sa.Shutdown();
        }
    }
}
