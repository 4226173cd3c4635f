/*
 * Plays an MP3 audio stream on a chosen wave-out device and exposes each playback as a Task.
 * PlayAsync resets the completion source, rebuilds the device when the device number changes, and
 * hands the work to PlayOriginalSound on the thread pool. PlayOriginalSound decodes the stream
 * into a volume-controlled sample chain, registers a text display listener for the clip's duration
 * and starts playback. The handler from OnStopHandler disposes the decoding chain and completes
 * the task, while a polling monitor stops the device on cancellation. The device, text manager,
 * completion source and volume provider are shared fields replaced on each call, so only the
 * latest playback is tracked.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using System.Runtime.CompilerServices;

namespace PetDesktopApp.Helper.Audio;

internal class PlayingDevice : IPlayAudio
{
    /// <summary>
    ///     播放声音事件通知
    /// </summary>
    private EventHandler<StoppedEventArgs> _OnPlayStoppedHander;

    /// <summary>
    ///     Wav音乐输出audioIO设备
    /// </summary>
    private WaveOutEvent _CurOutputDevice;

    /// <summary>
    ///     音乐文本管理器
    /// </summary>
    private AudioTextManager _AudioTextManager;

    /// <summary>
    /// Clip from the latest PlayAsync call; PlayOriginalSound hands this field, not its own
    /// parameter, to the text manager.
    /// </summary>
    private AudioInfo _AudioInfo;

    /// <summary>
    ///     播放结束通知
    /// </summary>
    private TaskCompletionSource _PlayCompletionSource;

    /// <summary>
    ///     音量控制
    /// </summary>
    private VolumeSampleProvider _VolumeSampleProvider;

    /// <summary>
    ///     中断符
    /// </summary>
    private CancellationToken? _CancellationToken;

    /// <summary>
    /// Device number the current WaveOutEvent was built for; PlayAsync compares against it to
    /// decide whether to rebuild.
    /// </summary>
    private int _DeviceNumber;

    public PlayingDevice(int deviceNumber)
    {
        CreateNewDevice(deviceNumber);
    }

    private void CreateNewDevice(int deviceNumber)
    {
        LogUtil.LogInfo($"invoke {nameof(CreateNewDevice)}");
        // The old device is disposed and the old text manager stopped before both are replaced, so
        // a device switch ends any playback and text display tied to them.
        _CurOutputDevice?.Dispose();

        _DeviceNumber = deviceNumber;
        _AudioTextManager?.Stop();
        _AudioTextManager = new AudioTextManager();
        _CurOutputDevice = new WaveOutEvent { DeviceNumber = deviceNumber };
    }

    private void StopDevice()
    {
        _CurOutputDevice?.Stop();
    }

    /// <summary>
    ///     播放合成后的声音
    /// </summary>
    public Task PlayAsync(AudioInfo audioInfo, EventHandler<RichText> TextDiaplayCallback, int deviceNumber,
        CancellationToken cancellationToken)
    {
        LogUtil.LogInfo($"invoke {nameof(PlayAsync)}");
        _CancellationToken = cancellationToken;
        _PlayCompletionSource = new TaskCompletionSource();
        if (_CurOutputDevice == null || deviceNumber != _DeviceNumber) CreateNewDevice(deviceNumber);
        _AudioInfo = audioInfo;
        // Not awaited: the returned task completes only when PlayOriginalSound or the stop handler
        // sets the completion source, not when this Task.Run finishes.
        Task.Run(() => { PlayOriginalSound(audioInfo, TextDiaplayCallback, cancellationToken); });
        return _PlayCompletionSource.Task;
    }

    /// <summary>
    /// Builds the PlaybackStopped handler for one clip. It stops text display and unsubscribes
    /// itself so a later clip on the same device does not run it again. It then disposes the stream
    /// chain, where an exception is logged and skips the remaining items, and completes the
    /// PlayAsync task if it is still pending.
    /// </summary>
    private EventHandler<StoppedEventArgs> OnStopHandler(IEnumerable<IDisposable> disposableObjs)
    {
        return new EventHandler<StoppedEventArgs>((s, e) =>
        {
            _AudioTextManager?.Stop();
            _CurOutputDevice.PlaybackStopped -= _OnPlayStoppedHander;
            if (disposableObjs != null)
                try
                {
                    foreach (var item in disposableObjs)
                        item.Dispose();
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "OnStopHandler do Dispose error");
                }

            if (_PlayCompletionSource != null && !_PlayCompletionSource.Task.IsCompleted)
                _PlayCompletionSource.SetResult();
        });
    }

    private bool IsExitOrStartUpAudio(string path)
    {
        // Only the second underscore-separated part of the file name is checked, e.g.
        // "voice_StartUp01.mp3" gives ["voice","StartUp01"] and matches, while "exit.mp3" has one
        // part and does not.
        var suffixs = Path.GetFileNameWithoutExtension(Path.GetFileName(path))
            .Split("_", StringSplitOptions.RemoveEmptyEntries);
        var suffix = suffixs.Length > 1 ? suffixs[1] : string.Empty;
        if (suffix.Length > 0)
            if (suffix.Contains("StartUp") || suffix.Equals("exit"))
                return true;
        return false;
    }

    private async void PlayOriginalSound(AudioInfo audioInfo, EventHandler<RichText> TextDiaplayCallback,
        CancellationToken cancellationToken)
    {
        // Polls every 150 ms while the device is playing; stopping the device raises
        // PlaybackStopped, whose handler completes the task.
        Func<Task> loudMonitor = async () =>
        {
            while (_CurOutputDevice != null && _CurOutputDevice.PlaybackState == PlaybackState.Playing)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    _CurOutputDevice?.Stop();
                    break;
                }

                if (_PlayCompletionSource != null && _PlayCompletionSource.Task.IsCompleted)
                {
                    break;
                }

                await Task.Delay(150);
            }
        };

        var disposeObjs = new List<IDisposable>();
        try
        {
            // A missing stream task or a null stream ends the call at once with the task
            // completed, so the caller never waits on nothing.
            var originalSoundStream = null == audioInfo.AudioStream ? null : await audioInfo.AudioStream;

            if (originalSoundStream == null)
            {
                StopDevice();
                try
                {
                    _PlayCompletionSource?.TrySetResult();
                }
                catch (Exception )
                {

                }

                return;
            }

            // Each layer is inserted at the front, so the list ends as reduction stream, MP3
            // reader, source stream, and the stop handler disposes the outermost wrapper first.
            disposeObjs.Insert(0, originalSoundStream);

            var mp3FileReader = new Mp3FileReader(originalSoundStream);
            disposeObjs.Insert(0, mp3FileReader);

            var blockAlignRedutionStream = new BlockAlignReductionStream(mp3FileReader);
            disposeObjs.Insert(0, blockAlignRedutionStream);
            // Start-up and exit clips get a fresh token that is never cancelled, so the caller's
            // cancellation does not reach the checks, text listener or monitor below; Stop still
            // halts them.
            if (IsExitOrStartUpAudio(audioInfo.Key)) cancellationToken = new CancellationTokenSource().Token;
            // Converts to float samples for the volume stage; when audio is switched off the clip
            // still plays at volume 0, so timing and completion match audible playback.
            var samples = blockAlignRedutionStream.ToSampleProvider();

            // 创建一个新的VolumeSampleProvider并设置音量
            _VolumeSampleProvider = new VolumeSampleProvider(samples)
            {
                Volume = AudioManager.IsAudioOpen ? AudioManager.Volume : 0
            };
            LogUtil.LogInfo($"[PlayAsync] Volume is Open {AudioManager.IsAudioOpen}");

            _AudioTextManager?.AddTextDisplayListener(_AudioInfo, mp3FileReader.TotalTime.TotalMilliseconds,
                TextDiaplayCallback, cancellationToken);

            _CurOutputDevice?.Init(_VolumeSampleProvider);
            // The handler is attached after Init and before Play so this clip's stop is always
            // observed.
            _OnPlayStoppedHander = OnStopHandler(disposeObjs);

            if (_CurOutputDevice != null) _CurOutputDevice.PlaybackStopped += _OnPlayStoppedHander;

            // Cancellation requested before playback starts: the device is stopped and the task
            // completed directly instead of playing.
            if (cancellationToken.IsCancellationRequested)
            {
                StopDevice();
                try
                {
                    _PlayCompletionSource?.TrySetResult();
                }
                catch (Exception)
                {
                }
            }
            else if (_PlayCompletionSource != null && _PlayCompletionSource.Task.IsCompleted)
            {
                StopDevice();
            }
            else
            {
                _CurOutputDevice?.Play();
                // The monitor starts only after Play, since its loop exits as soon as the device
                // is not in the Playing state.
                _ = Task.Run(loudMonitor, cancellationToken);
            }

            disposeObjs = null;
        }
        catch (Exception e)
        {
            // Any decoding or device failure is reported, logged, and still completes the task so
            // the awaiting caller is released.
            VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_FAILURE, new JObject { ["msg"] = e.ToString() });
            try
            {
                LogUtil.LogError(e, "[PlayAsync] Init Failure :" + e.Message);
                StopDevice();
            }
            finally
            {
                if (null == _PlayCompletionSource || _PlayCompletionSource.Task.IsCompleted == false)
                {
                    _PlayCompletionSource?.TrySetResult();
                }
            }
        }
    }

    /// <summary>
    /// Stopping the device raises PlaybackStopped, so the clip's handler disposes the streams and
    /// completes its task; errors here are logged, not thrown.
    /// </summary>
    public void Stop()
    {
        try
        {
            StopDevice();
        }
        catch (System.Exception ex)
        {

            LogUtil.LogError(ex, $"Stop Play voice Failure :{ex}");

        }
    }

    /// <summary>
    /// Affects only the clip currently loaded; the next clip starts at AudioManager.Volume again.
    /// </summary>
    public void ChangeVolume(float volume)
    {
        if (_VolumeSampleProvider is not null) _VolumeSampleProvider.Volume = volume;
    }
}
