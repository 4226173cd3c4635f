using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Log;
using PetService.Http;

namespace PetDesktopApp.Helper.Volc.data;

/// <summary>
/// 火山数据上报: 事件先入队，每 10 秒或 PostAsync 时整批(每批至多 200 条)发往统计服务；
/// 发送失败的事件放回队首下次再发，队列超过 1000 条时丢弃最早的
/// </summary>
public class VolcDataRequestManager : ContinuousWorker<VolcDataRequestManager>
{
    public const string PostEventsAPI = "/api/v1/data/volc_events";
    /// <summary>
    /// Trim keeps at most this many queued events by dropping the oldest.
    /// </summary>
    private const int MaxQueued = 1000;
    private const int MaxBatch = 200;

    /// <summary>
    /// Accessed only inside lock(_queue), which is never held across an await.
    /// </summary>
    private readonly List<VolcRequest.Event> _queue = new();
    /// <summary>
    /// Timer ticks and PostAsync never send at the same time, so batches leave in queue order.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);

    public VolcDataRequestManager() : base(TimerType.ThreadingTimer, TimeSpan.FromSeconds(10))
    {
        _taskAction = SendAsync;
        // The timer starts in the constructor, so every instance begins sending on its own.
        Start();
    }

    public void Post(string eventName, JObject para = null)
    {
        // Params is serialized and the time recorded here, so later changes to the JObject do not
        // affect the queued event.
        var item = new VolcRequest.Event
        {
            EventName = eventName,
            Params = (para ?? VolcEventParam.GenerateEventParams()).ToString(Formatting.None),
            LocalTimeMs = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
        };
        lock (_queue)
        {
            _queue.Add(item);
            Trim();
        }
    }

    /// <summary>
    /// 入队并立即发送队列中的事件
    /// </summary>
    public Task PostAsync(string eventName, JObject para = null)
    {
        Post(eventName, para);
        return SendAsync();
    }

    /// <summary>
    /// 每批事件共用的公共属性
    /// </summary>
    public VolcRequest.Header GetVolcDatePublicProperty()
    {
        return new VolcRequest.Header
        {
            VipState = Global.VipState,
            GardelorDeviceID = Config.ProductType == Config.ProductChannel.LZ ? Global.GardelorDeviceID.Value : null,
            SydavikDeviceID = Global.SydavikDeviceID,
            OsVersion = Global.GetOsVersion(),
            DevEnv = Config.DevEnv,
        };
    }

    private async Task SendAsync()
    {
        await _sendLock.WaitAsync();
        try
        {
            while (true)
            {
                VolcRequest.Event[] batch;
                lock (_queue)
                {
                    // Taking and removing the same count under one lock keeps events added
                    // concurrently by Post.
                    batch = _queue.Take(MaxBatch).ToArray();
                    _queue.RemoveRange(0, batch.Length);
                }
                // An empty queue ends the send; a batch that succeeded lets the loop take the next
                // one.
                if (batch.Length == 0)
                {
                    return;
                }
                var request = new VolcRequest
                {
                    user = new VolcRequest.User
                    {
                        UserUniqueID = Global.UserId > 0 ? Global.UserId.ToString() : DeviceIdHelper.CSharpDeviceId.Value,
                        DeviceID = DeviceIdHelper.CSharpDeviceId.Value,
                    },
                    header = GetVolcDatePublicProperty(),
                    events = batch,
                };
                var res = await StatisticsHttpManager.Instance.PostAsync<object>(PostEventsAPI, request, null);
                if (res.ErrorCode != 0)
                {
                    LogUtil.LogWarning($"volc events not sent, kept for the next send: {res.ErrorCode} {res.ErrorMessage}");
                    lock (_queue)
                    {
                        // A failed batch goes back to the front to keep the order. Trim may then
                        // drop part of it: 950 queued plus 200 returned is 1150, so the oldest 150
                        // are dropped.
                        _queue.InsertRange(0, batch);
                        Trim();
                    }
                    return;
                }
            }
        }
        finally
        {
            _sendLock.Release();
        }
    }

    private void Trim()
    {
        // Removes from the front, so the oldest events go first.
        if (_queue.Count > MaxQueued)
        {
            _queue.RemoveRange(0, _queue.Count - MaxQueued);
        }
    }
}
