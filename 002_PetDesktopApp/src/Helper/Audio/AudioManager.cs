/*
 * Manages the pet's audio through one static class. PullNewAudioToQueue turns server replies into
 * AudioInfo items on a bounded blocking queue, but drops them while the microphone is recording.
 * Play sends one item at a time to a play device that is created on first use, and the isPlaying
 * flag stays set for the whole call. Record clears the queue and stops current playback before it
 * starts recording. It also creates the recording device on first use and captures a screenshot.
 * Device numbers are checked against the active Core Audio endpoints before recording or playback.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Helper.Chat.VolcMessageResponse;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using Prism.Ioc;
using System.Collections.Concurrent;
using User = PetService.Http.Login.User;
using PetDesktopApp.Helper.Volc.TOS;
using PetDesktopApp.Helper.Status;

namespace PetDesktopApp.Helper.Audio
{
    /// <summary>
    /// One queued reply: the audio, its text and display metadata. AudioStream is a task, so a
    /// download can start at enqueue time and the player awaits it later.
    /// </summary>
    public class AudioInfo
    {
        /// <summary>
        /// Holds the file path or storage key passed to PullNewAudioToQueue, which may be null or
        /// empty for text-only items.
        /// </summary>
        public string Key { get; init; }
        
        /// <summary>
        /// 音频字节，拿到音频文件后及时加到这个里面
        /// </summary>
        public required Task<Stream> AudioStream { get; init; }

        public required string AudioText { get; init; }
        /// <summary>
        /// PullNewAudioToQueue passes 0 when the caller gives no emotion.
        /// </summary>
        public required int Emotion { get; init; }
        public PetBehavior? PetAnimation { get; init; }
        
        /// <summary>
        /// 锚文本链接
        /// </summary>
        public VolcMessage.LinkContent Link { get; set; }

        public string RecommandTopic { get; set; }
        
        public string ChatTitle { get; set; }
        
        public string ContextId { get; set; }
        
        public string GenerationSource { get; set; }
        
        public string MessageMergeId { get; set; }
        
        public TextShowType textShowType { get; set; } = TextShowType.NORMAL;

        public MessageExtType MessageExtType { get; set; } = MessageExtType.Normal;
    }

    public class AudioManager
    {
        /// <summary>
        /// Bounded to 10000 items. Add blocks the calling thread once 10000 items are waiting.
        /// </summary>
        public static BlockingCollection<AudioInfo> AudioPlayQueue = new (10000);
        
        /// <summary>
        /// Created lazily by Record and set back to null when Record fails, so the next Record call
        /// builds a fresh device.
        /// </summary>
        public static IRecordAudio RecordAudioDevice;
        
        /// <summary>
        /// Built once from the first valid device number. Later Play calls reuse it and pass their
        /// own device number to PlayAsync.
        /// </summary>
        private static IPlayAudio PlayAudioDevice;

        public static bool IsAudioOpen { get; private set; }

        /// <summary>
        /// Resolved from config on every read, converting a percentage to a scalar, e.g. a
        /// configured 80 gives 0.8f.
        /// </summary>
        public static float Volume => ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().Volume / 100f;

        /// <summary>
        /// Set for the duration of a Play call and read by StopPlayCurAudio on a thread-pool
        /// thread.
        /// </summary>
        private static bool isPlaying = false;

        /// <summary>
        /// The second item of the screenshot tuple, taken just after recording starts.
        /// </summary>
        public static string CurrentAudioStartScreenshot;

        /// <summary>
        /// 保存当前宠物是否开启了声音
        /// </summary>
        public static void SaveAudioStatue( bool isChecked )
        {
            // Only updates the in-memory flag; unlike VolumeOn and VolumeOff it does not change
            // the play device's volume.
            IsAudioOpen = isChecked;
        }

        /// <summary>
        /// 从本地缓存中加载宠物音效开闭状态
        /// </summary>
        /// <returns></returns>
        public static bool LoadAudioStatue()
        {
            // The flag is overwritten from the persisted config value, not merged with the current
            // state.
            IsAudioOpen = ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().IsVolumeOpen;
            return IsAudioOpen;
        }
        
        /// <summary>
        /// 枚举音频输入输出设备
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<AudioDeviceDescriton> EnumerateAudioEndPoints(DataFlow type)
        {
            System.Collections.ObjectModel.ObservableCollection<AudioDeviceDescriton> devices = new System.Collections.ObjectModel.ObservableCollection<AudioDeviceDescriton>();
            // Only Capture and Render are handled, so any other DataFlow value yields an empty
            // collection. IDs are WaveIn/WaveOut indexes from 0 to DeviceCount-1.
            if (type == DataFlow.Capture)
            {
                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    devices.Add(new AudioDeviceDescriton()
                    {
                        ID = n,
                        Name = WaveIn.GetCapabilities(n).ProductName,
                    });
                }
            }

            if (type == DataFlow.Render)
            {
                for (int n = 0; n < WaveOut.DeviceCount; n++)
                {
                    devices.Add(new AudioDeviceDescriton()
                    {
                        ID = n,
                        Name = WaveOut.GetCapabilities(n).ProductName,
                    });
                }
            }
            return devices;
        }

        /// <summary>
        /// 将音频字符串与文本入队
        /// </summary>
        /// <param name="filePath">音频文件地址</param>
        public static void PullNewAudioToQueue(string filePath, string audioText,int emotion = 0, PetBehavior? petAnimation = null, VolcMessage.LinkContent link = null,string recommandTopic = null, string chatTitle = null, string contextId = "", string generationSource = null, string messageMergeId = null, TextShowType textShowType = TextShowType.NORMAL, MessageExtType messageExtType = MessageExtType.Normal)
        {
            // 在录音时收到返回的音频无需播放
            if (RecordAudioDevice?.IsRecording() == true)
            {
                // A reply arriving mid-recording is reported with its context id and text, then
                // discarded; nothing is queued.
                Log.LogUtil.LogInfo("正在录音的同时有服务端音频返回，直接丢弃", true);
                VolcDataRequestManager.Instance.Post(VolcEvents.ABANDONED_WAVE_FILE_RECORDING, new JObject
                {
                    ["context_id"] = contextId,
                    ["text"] = audioText,
                });
                return;
            }
            // Stays null when filePath is null or empty, giving an item that carries only text.
            Task<Stream> audioStreamTask = null;
            if (!string.IsNullOrEmpty(filePath) )
            {
                //如果是以audio开头 先从oss拉取
                if (filePath.StartsWith("audio/"))
                {
                    // Paths starting with "audio/" are treated as storage keys. The download
                    // starts immediately on the thread pool, so it overlaps with the item's wait
                    // in the queue. A failed download is logged as sucess:false and the task
                    // yields null.
                    audioStreamTask = Task.Run<Stream>(async () =>
                    {
                        var start = DateTimeOffset.Now;
                        var stream = await TosHelper.Instance.Download("PullAudio",filePath, 100);
                        var cost = DateTimeOffset.Now - start;
                        LogUtil.LogInfo($"pull {filePath}, sucess:{stream != null} cost time: {cost.TotalMilliseconds}", true);
                        return stream!;
                    }); 
                } 
                else
                {
                    // The local file is opened synchronously, so a missing file throws here to the
                    // caller and no item is queued.
                    audioStreamTask = Task.FromResult(new FileStream(filePath, FileMode.Open, FileAccess.Read) as Stream);
                }
            }
            AudioPlayQueue.Add(new AudioInfo()
            {
                Key = filePath,
                AudioStream = audioStreamTask,
                AudioText = audioText,
                Emotion = emotion,
                PetAnimation = petAnimation,
                Link = link,
                RecommandTopic = recommandTopic,
                ChatTitle = chatTitle,
                ContextId = contextId,
                GenerationSource = generationSource,
                MessageMergeId = messageMergeId,
                textShowType = textShowType,
                MessageExtType = messageExtType
            });
            LogUtil.LogInfo($"Push New Audio To Queue , File Path IS {filePath}。Emotion Is {emotion} Text Is {audioText}", true);
        }

  

        /// <summary>
        /// 开始录音
        /// </summary>
        public static IRecordAudio Record(string outputFile, int deviceNumber, Func<System.Threading.Tasks.Task<RecordInfo>, System.Threading.Tasks.Task> onAutoStopCallBack)
        {
            // 如果有正在播放的则全部丢弃
            StopPlayingAudio();
            
            // Any failure below is logged, reported as RECORD_START_FAILURE and rethrown with its
            // original stack.
            try
            {
                // An invalid capture device becomes an exception, so it goes through the same
                // failure reporting as device errors.
                if (!IsDeviceNumberValid(deviceNumber, DataFlow.Capture))
                    throw new Exception(Language.an_error_occurred_while_selecting_an_audio_device_please_check_the_audio_input_and_output_device_on_your_computer_and_set_it_up);
                if (RecordAudioDevice == null)
                {
                    // Only the first call's deviceNumber builds the device; later calls reuse it
                    // and pass their number to Record.
                    RecordAudioDevice = new RecordingDevice(deviceNumber);
                }
                RecordAudioDevice?.Record(outputFile, deviceNumber, onAutoStopCallBack);
                CurrentAudioStartScreenshot = ContinuousWorker<ScreenshotManager>.Instance.GetCurrentScreenshot().Item2;
                return RecordAudioDevice;
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "RECORD FAILURE");
                VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_START_FAILURE, new JObject
                {
                    ["msg"]= e.ToString()
                });
                // Dropping the device makes the next Record call create a new one instead of
                // reusing a failed instance.
                RecordAudioDevice = null;
                throw;
            }
        }

        /// <summary>
        /// 停止播放音频
        /// </summary>
        public static void StopPlayingAudio()
        {
            // 清空音频播放队列
            ClearAudioQueue();

            // 停止播放当前音频
            StopPlayCurAudio();
        }

        private static void ClearAudioQueue()
        {
            // TryTake without a timeout drains only what is present and returns false at once on
            // an empty queue. Each dropped item is reported with its context id and text.
            while (AudioPlayQueue.TryTake(out var audio))
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.ABANDONED_WAVE_FILE_RECORD_START, new JObject
                {
                    ["context_id"] = audio.ContextId,
                    ["text"] = audio.AudioText,
                });
            }
        }

        /// <summary>
        /// 停止正在播放的音频
        /// </summary>
        private static void StopPlayCurAudio()
        {
            // Runs fire-and-forget, so StopPlayingAudio returns before the device is stopped. The
            // isPlaying check happens on the worker thread.
            Task.Run(async () =>
            {
                if (isPlaying && PlayAudioDevice != null)
                {
                    // The StopTalk behaviour is pushed only when something was actually playing.
                    UserBehaviorManager.Instance.Push(UserBehavior.StopTalk);

                    LogUtil.LogInfo("快捷键触发-->停止说话", true);
                    PlayAudioDevice?.Stop();
                    //如果是临时用户
                    if (string.IsNullOrEmpty(Global.Token))
                    {
                        return;
                    }
                    // The action is stamped with the current UTC time in Unix seconds, e.g.
                    // 1,700,000,000 for a moment in late 2023.
                    var resultBase = await User.ReportUserAction(User.UserActionType.Button, Global.CurrentCharaterId.ToString(), null, (int)((DateTimeOffset)DateTime.UtcNow).ToUnixTimeSeconds());
                    // A non-zero error code is recorded as an analytics event and a log entry; the
                    // call is not retried.
                    if(resultBase.ErrorCode != 0)
                    {
                        var content = $"上报用户打断对话行为失败：{resultBase.ErrorCode},{resultBase.ErrorMessage}";
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject
                        {
                            ["report_type"] = User.UserActionType.Button.ToString(),
                            ["msg"] = content,
                        });
                        LogUtil.LogError(new Exception(content), content);
                    }
                }
            });
        }

        /// <summary>
        /// 是否正在录音
        /// </summary>
        public static bool IsRecording()
        {
            // Returns false when no recording device has been created yet.
            return RecordAudioDevice?.IsRecording() == true;
        }

        /// <summary>
        /// 播放音频
        /// </summary>
        public static async Task Play(AudioInfo audioInfo, int deviceNumber, EventHandler<RichText> TextDiaplayCallback, CancellationToken cancellationToken)
        {
            // An invalid output device is reported as AUDIO_PLAY_FAILURE, and the item is skipped
            // without throwing.
            if (!IsDeviceNumberValid(deviceNumber, DataFlow.Render))
            {
                LogUtil.LogError("AutoOutDeviceNumber inValid ....");
                VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_FAILURE, new JObject
                {
                    ["msg"] = "AutoOutDeviceNumber inValid"
                });
                isPlaying = false;
                return;
            }

            // The flag is set before the device exists and cleared in finally, so it covers the
            // whole awaited playback, including cancellation and failure.
            isPlaying = true;
            if (PlayAudioDevice == null)
            {
                PlayAudioDevice = new PlayingDevice(deviceNumber);
            }
            try
            {
                // Every exception, including cancellation, is logged and reported here rather than
                // propagated, so Play always completes normally.
                await PlayAudioDevice.PlayAsync(audioInfo, TextDiaplayCallback, deviceNumber, cancellationToken);
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "[AudioManager Play] Failure : " + e.Message + "\n " + e.StackTrace);
                VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_FAILURE, new JObject
                {
                    ["msg"] = e.ToString()
                });
            }
            finally
            {
                isPlaying = false;
            }
        }

        internal static void VolumeOff()
        {
            IsAudioOpen = false;
            // Mutes the device, while VolumeOn restores the configured Volume. Both also update
            // IsAudioOpen.
            PlayAudioDevice?.ChangeVolume(0);
        }

        internal static void VolumeOn()
        {
            IsAudioOpen = true;
            PlayAudioDevice?.ChangeVolume(Volume);
        }

        internal static void SetVolume(float value)
        {
            // Changes only the device volume; IsAudioOpen and the config are left as they are.
            PlayAudioDevice?.ChangeVolume(value);
        }

        /// <summary>
        /// 读取当前扬声器声量大小
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentSpeakerVolume(int index)
        {
            int currentVolume = 0;
            // Only active render endpoints are listed; index must fall inside that list.
            var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active).ToArray();
            if (devices.Count() > 0)
            {
                // The endpoint's 0–1 master scalar becomes a percentage, e.g. 0.35 gives 35. With
                // no active endpoints the result stays 0.
                currentVolume = Convert.ToInt16(devices.ToList()[index].AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }
            return currentVolume;
        }

        public static bool IsDeviceNumberValid(int deviceNumber,DataFlow type)
        {
            try
            {
                using var enumerator = new MMDeviceEnumerator();
                // -1 stands for the system default endpoint for the Console role rather than an
                // index.
                if (deviceNumber == -1)
                    return enumerator.HasDefaultAudioEndpoint(type, Role.Console);

                MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(type, DeviceState.Active);
                // Only active endpoints count, so disabled or unplugged devices are rejected. Any
                // Core Audio exception is logged and also gives false.
                if (deviceNumber >= 0 && deviceNumber < devices.Count && devices[deviceNumber] != null)
                    return true;
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "[IsDeviceNumberValid] " + e.Message);
                return false;
            }

            return false;
        }
    }
}
