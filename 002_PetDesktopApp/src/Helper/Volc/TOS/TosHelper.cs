/*
 * Keeps one shared storage client with temporary keys and runs uploads and downloads through a
 * common retry loop. Init starts GetTOSKeys, which works under a semaphore: it fetches keys from
 * the server, builds the client and bucket name, and schedules its own refresh before the keys
 * expire. Each upload or download hands a work lambda to DoTosWorkWithRetry. That loop retries on
 * failure, waits briefly while an object is still missing, and fetches new keys when the server
 * reports an expired token. Until keys arrive, or after Dispose, _client is null, and the work
 * returns null or a failed result without retrying.
 */
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Tos;
using PetDesktopApp.Helper.Volc.data;
using Newtonsoft.Json.Linq;
using PetService.Http.Volc;

namespace PetDesktopApp.Helper.Volc.TOS;

public class TosHelper : SingletonBase<TosHelper>
{
    /// <summary>
    /// _bucketName and _client are replaced together on every successful key fetch.
    /// </summary>
    private string _bucketName = "";
    private ITosClient? _client;
    /// <summary>
    /// Serialises key fetches, so concurrent refreshes do not build clients at the same time.
    /// </summary>
    private readonly SemaphoreLock _tosKeyLock = new SemaphoreLock();
    /// <summary>
    /// Token for the current key fetch and its scheduled refresh. Replacing it cancels the earlier
    /// ones.
    /// </summary>
    CancellationTokenSource? _cts;

    #region publish Interface

    public string BucketName => _bucketName;

    public void Init()
    {
        // Cancelling the old source stops any pending refresh before a new fetch starts.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        // The fetch is started without awaiting, so Init returns before the client exists.
        GetTOSKeys(_cts.Token);
    }

    public void Dispose()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
        // With _client null, any later upload or download returns null or (false, "") rather than
        // throwing.
        _client = null;
    }


    public async Task<PutObjectOutput> UploadAsync(string objectKey, Stream content, CancellationToken ctk,
        int maxRetry = 3, string callerFuncName = "UploadAsync", Dictionary<string, string>? meta = null)
    {
        // The start position is captured once, so each retry rewinds the stream to the same point
        // instead of resuming where a failed attempt stopped.
        var startPosition = content.CanSeek ? content.Position : 0;
        // Task.Run moves the whole retry loop, including its waits, onto the thread pool.
        return await Task.Run(() => DoTosWorkWithRetry(callerFuncName, objectKey,
                async () =>
                {
                    if (_client == null)
                    {
                        return null;
                    }

                    if (content.CanSeek)
                    {
                        content.Position = startPosition;
                    }

                    // The upload returns null when there is no client or when every attempt fails,
                    // because DoTosWorkWithRetry then returns default.
                    return await _client.PutObjectAsync(_bucketName, objectKey, content, ctk, meta);
                },
                maxRetry)
        );
    }

    /// <summary>
    /// retryWhen404 sets how many attempts are allowed once the object or bucket is reported
    /// missing. Null keeps the usual three.
    /// </summary>
    public async Task<MemoryStream?> Download(string caller, string key, int? retryWhen404 = null)
    {
        return await DoTosWorkWithRetry(caller, key,
            maxRetry: 3,
            maxRetryWhen404: retryWhen404,
            work: async () =>
            {
                if (_client == null)
                {
                    return null;
                }

                // The whole object is copied into memory before the response is disposed, so the
                // returned stream outlives the network response.
                using (var resp = _client.GetObject(_bucketName, key))
                {
                    var memoryStream = new MemoryStream();
                    await resp.Content.CopyToAsync(memoryStream);
                    memoryStream.Position = 0; // 将流的位置重置为0
                    return memoryStream;
                }
            });
    }

    /// <summary>
    /// Conditional fetch: passing the ETag from a previous download skips the write when the object
    /// is unchanged. The result is (true, new ETag) on success and (false, "") when the object is
    /// unchanged or there is no client. It is (false, null) when all three attempts fail, since
    /// that is the default for the tuple.
    /// </summary>
    public async Task<(bool isSuccess, string eTag)> Download(string key, string path, string? eTag = null)
    {
        return await DoTosWorkWithRetry("Download", key, async () =>
        {
            try
            {
                if (_client == null)
                {
                    return (false, string.Empty);
                }
                
                var StartTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // The inner using disposes Content, and the outer one then releases the SDK
                // response.
                using (var tosObj = _client.GetObject(_bucketName, key, eTag))
                {
                    using (var getObjectOutput = tosObj.Content)
                    {
                        var directory = Path.GetDirectoryName(path);
                        // The parent folder is created on the first download. File.Create then
                        // overwrites any existing file.
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory!);
                        }

                        using (var fileStream = File.Create(path))
                        {
                            await getObjectOutput.CopyToAsync(fileStream);
                        }
                    }

                    long EndTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    VolcDataRequestManager.Instance.Post(VolcEvents.GetObject_CostTime, new JObject()
                    {
                        ["GutFun"] = "Download",
                        ["type"] = "CharacterDefaultAudio",
                        ["CostTime"] = EndTime - StartTime,
                    });

                    return (true, tosObj.ETag);
                }
            }
            catch (TosException e) when (e.ErrorCode == "NotModified")
            {
                return (false, string.Empty);
            }
        }, 3);
    }

    #endregion


    /// <summary>
    /// Tries up to three times, with 10 seconds between failures. A cancelled token ends the loop,
    /// and a cancel during the wait throws and is logged by the catch below.
    /// </summary>
    private async Task GetTOSKeys(CancellationToken ctk)
    {
        if (ctk.IsCancellationRequested)
        {
            return;
        }

        //使用信号量
        using (await _tosKeyLock.LockAsync())
        {
            // Without a login token there is nothing to authenticate with, so no client is built.
            if (string.IsNullOrEmpty(Global.Token))
            {
                LogUtil.LogInfo("token is empty,exit tos key request",true);
                return;
            }

            try
            {
                for (int retry = 0; retry < 3; retry++)
                {
                    if (ctk.IsCancellationRequested)
                    {
                        return;
                    }

                    var rsp = await TosRequest.GetTosKeys();
                    if (ctk.IsCancellationRequested)
                    {
                        return;
                    }

                    if (rsp is null || rsp.ErrorCode is not 0 || rsp.Data is null)
                    {
                        LogUtil.LogError(
                            $"GetTOSKeys Failure {rsp?.ErrorCode},{rsp?.ErrorMessage}，{(retry < 2 ? "auto retry!" : "reached the maximum number of retries")}");
                        VolcDataRequestManager.Instance.Post(VolcEvents.TOS_FAILURE, new JObject()
                        {
                            ["ErrorType"] = "GetTOSKeys",
                            ["ErrorFun"] = "GetTOSKeys",
                            ["error_msg"] = $"{rsp?.ErrorCode},{rsp?.ErrorMessage}",
                        });
                        await Task.Delay(TimeSpan.FromSeconds(10), ctk);
                        continue;
                    }

                    // A successful response replaces the client in place. Work that already holds
                    // the previous reference keeps using it.
                    _client = TosClientFactory.Build(rsp.Data.EndPoint, rsp.Data.AK, rsp.Data.SK,
                        rsp.Data.SecurityToken, rsp.Data.Region, 30000);
                    _bucketName = rsp.Data.IMStorageBucket;
                    // An empty bucket name is reported but still kept, so later calls use it as it
                    // is.
                    if (string.IsNullOrEmpty(_bucketName))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.TOS_FAILURE, new JObject()
                        {
                            ["ErrorType"] = "GetTOSKeys",
                            ["ErrorFun"] = "GetTOSKeys",
                            ["error_msg"] = $"bucketName is empty",
                        });
                    }

                    ScheduleDelayRefreshTosToken(rsp.Data.Duration, ctk); //自动延迟刷新tospk
                    break;
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "GetTOSKeys error");
            }
        }
    }

    /// <summary>
    /// The refresh runs 600 seconds before the keys expire. For example, a duration of 3600 gives
    /// 3000 seconds, while any duration below 610 (say 500, giving -100) falls back to 3000
    /// seconds.
    /// </summary>
    private void ScheduleDelayRefreshTosToken(int duration, CancellationToken ctk)
    {
        var delaySecond = duration - 600;
        if (delaySecond < 10)
            delaySecond = 3000;
        // ctk is passed to both Delay and ContinueWith, so cancelling it through Init, Dispose or
        // another refresh keeps the continuation from running.
        Task.Delay(TimeSpan.FromSeconds(delaySecond), ctk)
            .ContinueWith(t =>
            {
                _cts?.Cancel();
                _cts?.Dispose();
                // The refresh gets a fresh source, so the next scheduled refresh can be cancelled
                // on its own.
                _cts = new CancellationTokenSource();
                GetTOSKeys(_cts.Token);
            }, ctk);
    }

    /// <summary>
    /// Runs work until it returns, retrying when it throws; a null result is returned as it is,
    /// without a retry. Attempts are capped at maxRetry, or at maxRetryWhen404 when it is set and
    /// the last failure was a missing bucket or key. Returns default when the attempts run out.
    /// </summary>
    async Task<T?> DoTosWorkWithRetry<T>(string? callerFuncName, string objectkey, Func<Task<T?>> work, int maxRetry,
        int? maxRetryWhen404 = null)
    {
        Object? exObj = null;
        var error404 = false;
        // The bound is re-evaluated on every pass. With maxRetry 3 and maxRetryWhen404 10, a
        // NoSuchKey on the first try lifts the limit to 10 attempts, 100 ms apart, while the key
        // stays missing.
        for (var retry = 0; retry < (error404 ? maxRetryWhen404 ?? maxRetry : maxRetry); retry++)
        {
            // isLastRetry uses the bound from before this attempt's outcome and decides whether a
            // failure event is posted.
            var isLastRetry = retry == (error404 ? maxRetryWhen404 ?? maxRetry : maxRetry) - 1;
            try
            {
                return await work();
            }
            catch (TosException ex1)
            {
                // A TosException is only recorded here and is handled after the catch blocks.
                exObj = ex1;
            }
            catch (Exception ex2)
            {
                if (isLastRetry)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.TOS_FAILURE, new JObject()
                    {
                        ["ErrorType"] = "Exception",
                        ["ErrorFun"] = callerFuncName ?? "",
                        ["Key"]=objectkey,
                        ["error_info"] = $"{ex2.ToString()}"
                    });
                }
                LogUtil.LogError(ex2,
                    $"tos {callerFuncName} Exception failed, Key:{objectkey},{(retry < maxRetry - 1 ? "auto retry!" : "reached the maximum number of retries")}");
                // Any other exception resets the 404 state, so the bound falls back to maxRetry.
                error404 = false;
            }

            var tosEx = exObj as TosException;
            if (tosEx != null)
            {
                error404 = tosEx.ErrorCode == "NoSuchBucket" || tosEx.ErrorCode == "NoSuchKey";
                // A missing resource is retried after 100 ms while attempts remain, with a warning
                // logged only on the first one. Other errors fall to the branch below and get no
                // delay.
                if (error404 && maxRetryWhen404.HasValue && retry < maxRetryWhen404.Value - 1)
                {
                    if (retry == 0)
                    {
                        LogUtil.LogWarning("tos资源不存在，进行重试");
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(100));
                }
                else
                {
                    if (tosEx.ErrorCode == "AccessDenied" || tosEx.ErrorCode == "RequestTimeTooSkewed")
                    {
                        // For callers named UploadAudioAsync or PullAudio, an AccessDenied or
                        // RequestTimeTooSkewed error triggers NtpTimeClient.CheckNetworkTime.
                        if (callerFuncName == "UploadAudioAsync" || callerFuncName == "PullAudio")
                        {
                            NtpTimeClient.CheckNetworkTime();
                        }
                    }
                    if (isLastRetry)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.TOS_FAILURE, new JObject()
                        {
                            ["ErrorType"] = "TosServerException",
                            ["ErrorFun"] = callerFuncName ?? "",
                            ["Key"]=objectkey,
                            ["error_info"] = $"{tosEx.ToString()}",
                            ["error_requestId"] = tosEx.RequestID,
                            ["error_code"] = tosEx.ErrorCode,
                            ["error_msg"] = tosEx.Message
                        });
                    }
                   
                    LogUtil.LogError(
                        $"tos {callerFuncName} TosServerException failed, request id {tosEx.RequestID}, status code {tosEx.ErrorCode},  Key:{objectkey}, error message {tosEx.Message},{(retry < maxRetry - 1 ? "auto retry!" : "reached the maximum number of retries")},ex:{tosEx.ToString()}");
                    // An expired token cancels the scheduled refresh and awaits new keys before
                    // the next attempt, which then uses the rebuilt client.
                    if (tosEx.ErrorCode == "SecurityTokenExpired" || tosEx.ErrorCode.Equals("ExpiredToken") ||
                        tosEx.Message.Contains("The provided token has expired"))
                    {
                        _cts?.Cancel();
                        _cts?.Dispose();
                        _cts = new CancellationTokenSource();
                        await GetTOSKeys(_cts.Token);
                    }
                }
            }

            // Clearing exObj keeps a recorded TosException from being handled again on the next
            // pass.
            exObj = null;
        }

        return default;
    }
}
