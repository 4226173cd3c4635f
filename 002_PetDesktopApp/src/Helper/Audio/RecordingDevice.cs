/*
 * Records 16 kHz mono 16-bit audio from a chosen input device and streams it to object storage
 * while recording is still running. Record writes a WAV header into a concurrent stream, starts
 * the upload reading from that stream, rebuilds the capture device if the device number changed,
 * and starts capture. Each captured buffer goes through AnalyzeVoice, which holds quiet audio in a
 * rolling cache until a sample passes the loudness threshold, then writes cache and live data and
 * calls the stop callback after a second of silence. StopRecordAsync, serialized by a lock, waits
 * for the stopped event, then either discards a too-quiet take or completes the stream and
 * shortens the upload timeout.
 */
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.TOS;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http.Data;
using System.IO;

namespace PetDesktopApp.Helper.Audio;

internal class RecordingDevice : IRecordAudio
{
   
    /// <summary>
    /// 16000 Hz, one channel, 16 bits per sample (this constructor's default), so one second is
    /// 32000 bytes; the cache sizes in AnalyzeVoice depend on this.
    /// </summary>
    private readonly WaveFormat _WaveFormat = new WaveFormat(16000, 1);

    private WaveInEvent _WaveIn;

    /// <summary>
    ///     是否录制中
    /// </summary>
    private bool _IsRecording;

    /// <summary>
    ///     是否完成录音任务
    /// </summary>
    private TaskCompletionSource _EventCompleted;

    /// <summary>
    ///     录音结束回调
    /// </summary>
    private Func<Task<RecordInfo>, Task> _OnStopCallBack;

    private RecordInfo _RecordInfo;

    /// <summary>
    /// Serializes StopRecordAsync, which both the caller and the silence check in AnalyzeVoice can
    /// start.
    /// </summary>
    private readonly SemaphoreLock _RecordLock = new SemaphoreLock();

    /// <summary>
    ///     WaveInDeivceNumber
    /// </summary>
    private int _WaveInDeivceNumber;

    /// <summary>
    ///     最小录音时间
    /// </summary>
    private readonly int _StopRecordDuration = 1;

    /// <summary>
    /// Rolling cache of quiet audio captured before voice is detected, written ahead of the first
    /// loud buffer so the onset of speech is kept.
    /// </summary>
    List<Byte> CacheBuffer = new List<Byte>();

    /// <summary>
    /// 是否检测到声音
    /// </summary>
    private bool IsVoiceDetected = false;

    /// <summary>
    /// 开始检测声音的时候
    /// </summary>
    private DateTime BeginTime = DateTime.Now;

    /// <summary>
    /// 防止本地噪音的阈值
    /// </summary>
    public float LoudnessStant = 0.005F;
    /// <summary>
    /// 记录过程中最大的音量
    /// </summary>
    private float _MaxMicVolume = 0;

    public RecordingDevice(int deviceNumber)
    {
        _WaveIn = GenerateWaveInEvent(deviceNumber);
    }

    /// <summary>
    ///     生成WaveIn
    /// </summary>
    /// <param name="waveInDeviceNumber"></param>
    private WaveInEvent GenerateWaveInEvent(int waveInDeviceNumber)
    {
        LogUtil.LogInfo("Record Device Init");
        _WaveInDeivceNumber = waveInDeviceNumber;
        var waveIn =
            new WaveInEvent
            {
                DeviceNumber = waveInDeviceNumber
            };

        waveIn.DataAvailable += WaveInDataAvailable;
        waveIn.RecordingStopped += WaveInRecordingStopped;
        // At this format a 50 ms buffer is 1600 bytes, so AnalyzeVoice runs about twenty times a
        // second.
        waveIn.BufferMilliseconds = 50;
        waveIn.WaveFormat = _WaveFormat;
        return waveIn;
    }

    /// <summary>
    /// </summary>
    /// <param name="outputFile"></param>
    /// <param name="inDeviceNumber"></param>
    /// <param name="onStopCallBack">自动停止 时的回调</param>
    /// <returns></returns>
    public IRecordAudio Record(string outputFile, int inDeviceNumber, Func<Task<RecordInfo>, Task> onStopCallBack)
    {
        // New per take: WaveInRecordingStopped completes it, and StopRecordAsync waits on it
        // before judging the result.
        _EventCompleted = new TaskCompletionSource();
        _RecordInfo?.Dispose();
        _RecordInfo = new RecordInfo() { RecordStartTime = DateTime.Now };
        _RecordInfo.AudioStream = new ConcurrentReadWriteStream();
        int wavHeaderDatasizePos = 0;
        using (var ms = new MemoryStream())
        {
            using (WaveFileWriter writer = new WaveFileWriter(ms, _WaveFormat))
            {
                writer.Flush(); //必须调用Flush才能强制写入数据头
                ms.Position = 0;
                var buff = ms.ToArray();
                // With no samples written yet, the header ends with the data chunk's 4-byte size
                // field, so its offset is the header length minus 4. The upload passes this offset
                // so the server can patch in the real size, which a streaming writer cannot know
                // up front.
                wavHeaderDatasizePos = buff.Length - 4;
                _RecordInfo.AudioStream.Write(buff, 0, buff.Length);
            }
        }
        var now = DateTime.Now;
        string tosKey = $"audio/{Global.UserId}/{now.ToString("yyyyMMdd")}/user/{Global.CurrentClientMsgId}_{now.ToString("HHmmss")}.rwav";
        _RecordInfo.UploadCts = new CancellationTokenSource();
        // The upload starts now and reads the stream while capture keeps writing to it; the
        // 10-minute cancel bounds it if StopRecordAsync never runs.
        _RecordInfo.UploadAudioTask = UploadAudioAsync(_RecordInfo.AudioStream, tosKey, _RecordInfo.UploadCts.Token, wavHeaderDatasizePos);
        _RecordInfo.UploadCts.CancelAfter(600000); //设置10分钟超时，没有主动去CancelTask
        _RecordInfo.TosKey = tosKey;

        if (_WaveIn == null || _WaveInDeivceNumber != inDeviceNumber)
        {
            LogUtil.LogInfo($"_WaveIn == null||_WaveInDeivceNumber!=inDeviceNumber");
            if (_WaveIn != null)
            {
                LogUtil.LogInfo($"_WaveIn != null");
                // The old device is unhooked before it is stopped so its last buffers and stopped
                // event do not reach the new take.
                _WaveIn.DataAvailable -= WaveInDataAvailable;
                _WaveIn.RecordingStopped -= WaveInRecordingStopped;
                _WaveIn?.StopRecording();
            }

            LogUtil.LogInfo("[RecordAsync] waveIn == null||WaveInDeivceNumber!=inDeviceNumber ,Generate WaveInEvent Again!");
            _WaveIn = GenerateWaveInEvent(inDeviceNumber);
        }

        _OnStopCallBack = onStopCallBack;
        try
        {
            LogUtil.LogInfo("ready start record ....");
            _MaxMicVolume = 0; // 每次開始錄音要清空
            _IsRecording = true;
            _WaveIn.StartRecording();
            // 這裡廣播正在聽！
            ChatStateChangeEventController.Push(new ChatStateChange
            {
                State = ChatState.Recording,
                TimeStamp = DateTime.Now
            });
            LogUtil.LogInfo("start record success ....");
        }
        catch (Exception ex)
        {
            // For an MmException the completion source is set directly so a later StopRecordAsync
            // will not wait on it; other failures run StopRecordAsync synchronously. Either way
            // the exception goes back to the caller.
            if (ex is NAudio.MmException)
            {
                _EventCompleted?.TrySetResult();
                _WaveIn?.StopRecording();
            }
            else
            {
                StopRecordAsync().Wait();
            }
            LogUtil.LogError(ex, $"start record failure : " + ex.Message);
            _IsRecording = false;
            throw;
        }
        return this;
    }

    public async Task<string> UploadAudioAsync(Stream contentStream, string tosKey, CancellationToken ctk, int wavHeaderDatasizePos, int? timeoutMilliseconds = null)
    {
        var url = await TosHelper.Instance.UploadAsync(tosKey, contentStream, ctk, 1, nameof(UploadAudioAsync),
            
            new Dictionary<string, string>() {
                { "wav-header-datasize-pos" , $"{wavHeaderDatasizePos}" },
                { "desc" , $"According to the WAV format standard, the file header must include the valid data size. However, in streaming mode, the client cannot predict the final data size, so the server needs to update the WAV header upon receiving the file. At the wav_header_datasize_pos position, it should overwrite and write the actual valid audio data size (a uint of four bytes in size). The valid audio data size is calculated as bytelength(file) - wav_header_datasize_pos - 4." }
            });
        // Returns the storage key when the upload helper returns a URL, otherwise null.
        return url != null ? tosKey : null;
    }

    /// <summary>
    ///     写出缓冲区文件
    /// </summary>
    public async Task<RecordInfo> StopRecordAsync()
    {
        using (await _RecordLock.LockAsync())
        {
            _RecordInfo.RecordEndTime = DateTime.Now;
            if (_WaveIn == null)
            {
                _RecordInfo.HasError = true;
                _RecordInfo.ErrorMessage = "WaveInEvent为空";
                return _RecordInfo;
            }
            LogUtil.LogInfo("ready stop recording ");
            _WaveIn?.StopRecording();
            LogUtil.LogInfo(" stop recording success");
            if (_EventCompleted != null)
            {
                // Waits until WaveInRecordingStopped fires, so every buffer has passed through
                // AnalyzeVoice before the loudness check.
                await _EventCompleted.Task;
            }
            LogUtil.LogInfo(" _EventCompleted success");
            // After any buffer _MaxMicVolume is at least LoudnessStant, so reaching this branch
            // means no sample exceeded the threshold or no data came at all; the stream is
            // released, failure events posted and the result marked as an error.
            if (_MaxMicVolume <= LoudnessStant)
            {
                VoiceManager.RandomPlayVoice("inaudible", loop: true); //声音太小
                ChatStateChangeEventController.Push(new ChatStateChange
                {
                    State = ChatState.RecordFailure,
                    TimeStamp = DateTime.Now
                });
                CacheBuffer.Clear();
                _RecordInfo.ReleaseAudioStream();
                ApiDataReqeuest.PostData(ApiDataEvents.RECORD_FAILURE, Global.CurrentClientMsgId, $"声音太小，{_MaxMicVolume}");
                VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_END_FAILURE, new JObject {
                    { "context_id", Global.CurrentClientMsgId },
                    { "msg" , $"声音太小，{_MaxMicVolume}" },
                });
                _RecordInfo.HasError = true;
                _RecordInfo.ErrorMessage = "全程麦克风静音或未检测到有效录音";
                return _RecordInfo;
            }


            ApiDataReqeuest.PostData(ApiDataEvents.RECORD_END, Global.CurrentClientMsgId);
            VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_END, new JObject {
                    { "context_id", Global.CurrentClientMsgId },
            });

            // Completing the write lets the upload reach end of stream; CancelAfter then resets
            // its deadline from ten minutes to ten seconds.
            _RecordInfo.AudioStream?.CompleteWrite(); //完成音频数据写入
            _RecordInfo.UploadCts.CancelAfter(10000); //设置10秒后超时
            LogUtil.LogInfo($"录音结束，录音文件生成");

            
            ApiDataReqeuest.PostData(ApiDataEvents.RECORD_TO_WAVE, Global.CurrentClientMsgId);
            VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_TO_WAVE, new JObject {
                    { "context_id", Global.CurrentClientMsgId },
            });
            CacheBuffer.Clear();//清空避免被重用
            IsVoiceDetected = false;
            return _RecordInfo;
        }
    }

    private void WaveInDataAvailable(object sender, WaveInEventArgs e)
    {
        var recorded = new byte[e.BytesRecorded];
        // Only the BytesRecorded part of the event buffer holds new audio, so just that part is
        // copied.
        Buffer.BlockCopy(e.Buffer, 0, recorded, 0, e.BytesRecorded);
        AnalyzeVoice(recorded);     //分析数据是否含有声音数据

    }

    /// <summary>
    /// 分析buf数组，判断不是本地噪音后；续写数据到录音文件（先写cashe）；
    /// </summary>
    private void AnalyzeVoice(byte[] buf)
    {
        // Starting at the threshold means maxLoudness changes only when a sample exceeds it, which
        // the check below relies on.
        float maxLoudness = LoudnessStant;
        //遍历录音
        for (int index = 0; index < buf.Length; index += 2) //读取音量
        {
            // Little-endian 16-bit sample scaled to about -1..1, e.g. bytes 0x00,0x01 give 256 and
            // 256/32768 ≈ 0.0078, above 0.005, while 163 gives ≈ 0.00497 and counts as quiet;
            // reading index+1 requires an even byte count.
            var sample = (short)((buf[index + 1] << 8) | buf[index + 0]);
            var sample32 = sample / 32768f;
            if (sample32 < 0)
                sample32 = -sample32;
            if (sample32 > maxLoudness)
                maxLoudness = sample32;
        }
        if (this._MaxMicVolume < maxLoudness)
        {
            //记录整个录音时间内的最大声音
            this._MaxMicVolume = maxLoudness;
        }
        //识别到了声音
        if (maxLoudness != LoudnessStant)
        {
            // A loud buffer restarts the silence timer and writes the cache first, keeping the
            // audio in capture order.
            IsVoiceDetected = true;
            BeginTime = DateTime.Now;
            if (CacheBuffer.Count > 0)
            {
                var buffer100 = CacheBuffer.ToArray();
                CacheBuffer.Clear();
                this._RecordInfo?.AudioStream?.Write(buffer100, 0, buffer100.Length);   //先写缓存
            }
            this._RecordInfo?.AudioStream?.Write(buf, 0, buf.Length); //写当前录音数据
            return;
        }
        //没有声音的时候
        if (IsVoiceDetected)//检测到过声音
        {
            // Quiet buffers within one second of the last loud one are kept as part of the speech.
            if ((DateTime.Now - BeginTime).TotalSeconds < _StopRecordDuration)
            {
                this._RecordInfo?.AudioStream?.Write(buf, 0, buf.Length); //静音未超过停止时长时直接写数据
                return;
            }
            // The buffer that crosses the one-second mark is still written before the take is
            // ended.
            IsVoiceDetected = false; //声音已经停止
            this._RecordInfo?.AudioStream?.Write(buf, 0, buf.Length); //写入尾部静音数据（ 说笑话经常写入录音文件后有一小截停顿）
            if (_OnStopCallBack != null)
            {
                LogUtil.LogInfo("no sound recording for two seconds,so end recording!");
                // StopRecordAsync is started here on the capture callback and its task handed to
                // the caller's callback.
                _OnStopCallBack(StopRecordAsync()); //关闭录音通道，录音过程中的静音不写进录音文件
            }
        }
        else//未检测到声音，写入缓存
        {
            //利用缓存区将在录音开始前的录音数据重放到录音文件
            if (CacheBuffer.Count > 200 * 96)
            {
                // Above 19200 bytes (0.6 s at 32000 bytes per second) the oldest 3200 bytes (0.1
                // s) are dropped before appending, keeping the cache near 0.6 s plus one buffer.
                CacheBuffer.RemoveRange(0, 3200);
            }
            CacheBuffer.AddRange(buf);
        }
    }

    /// <summary>
    /// Raised once capture ends; clearing the flag and completing the source releases the wait in
    /// StopRecordAsync.
    /// </summary>
    private void WaveInRecordingStopped(object sender, StoppedEventArgs e)
    {
        LogUtil.LogInfo("WaveInRecordingStopped");
        _IsRecording = false;
        _EventCompleted?.TrySetResult();
    }

    public bool IsRecording()
    {
        return _IsRecording;
    }
}
