/*
 * Drives sending chat messages for the desktop pet: it records voice, sends voice or text, and
 * reports each step to the analytics and event channels. Record starts capture and reports whether
 * it started. The recorded audio or typed text then goes through SendMessage, which waits for any
 * audio upload, posts metrics, arms the reply timeout in ChatMessageController and queues a Live2D
 * command. The shared Global.CurrentClientMsgId links all reports for one message: SendMessage
 * creates it when it is empty and clears it in its finally block. Send states are published on the
 * Prism event aggregator as Sending, then SendSucessWaitResponse or SendFailed.
 */
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.FocusAnalysis;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Web;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static PetDesktopApp.Helper.EventBus.VolcMsgRequest;
using PetService.Http;
using PetService.Http.Data;
using PetDesktopApp.ViewModels;
using PetDesktopApp.Helper.AppWatcher;

namespace PetDesktopApp.Helper.Chat
{
    /// <summary>
    /// Init starts the message receiver and the game watcher; Dispose stops the receiver along with
    /// the focus-analysis and app watchers.
    /// </summary>
    public class ChatHelper : IDisposable
    {
        /// <summary>
        /// Prism event aggregator used to publish ChatStateChangeEvent and SendMessageEvent.
        /// </summary>
        readonly IEventAggregator _eventAggregator;

        public ChatHelper(IConfigReaderProvider cnfProvider,
            IEventAggregator ea)
        {
            _eventAggregator = ea;
        }


        /// <summary>
        /// Starts receiving chat messages, then starts a watcher whose callback passes each game
        /// enter or exit flag to the main window view model.
        /// </summary>
        public void Init()
        {
            ChatMessageReciver.StartRecive();
            var enterGameJudgement = new GameEnterExitWatcher();
            enterGameJudgement.Start(enter_game =>
            {
                // The view model is resolved from the container on every callback instead of being
                // stored.
                var mainViewModel = Global.Container.Resolve<MainWindowViewModel>();
                mainViewModel.IsInGameMode = enter_game;
            
            });
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        /// <returns></returns>
        public IRecordAudio Record(Func<Task<RecordInfo>, Task> onAutoStopCallBack)
        {
            // The start is reported to both analytics channels before capture begins, so a start
            // that fails still has a matching start event.
            ApiDataReqeuest.PostData(ApiDataEvents.RECORD_START, Domain.Model.Global.CurrentClientMsgId);
            VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_START, new JObject() { { "context_id", Global.CurrentClientMsgId } });

            // A null return is treated as a failed start below; onAutoStopCallBack is passed
            // through unchanged.
            var record = AudioManager.Record(string.Empty, -1, onAutoStopCallBack);
            if(record!=null)
            {
                // Only a successful start switches the pet to its hearing behavior.
                PetBehaviorManager.Instance.Push(PetBehavior.HEARING);
                ApiDataReqeuest.PostData(ApiDataEvents.RECORD_START_SUCCESS, Domain.Model.Global.CurrentClientMsgId);
                VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_START_SUCCESS);
            }
            else
            {
                ApiDataReqeuest.PostData(ApiDataEvents.RECORD_START_FAILURE, Domain.Model.Global.CurrentClientMsgId);
                VolcDataRequestManager.Instance.Post(VolcEvents.RECORD_START_FAILURE);
            }
            // Returns null when recording could not start, so callers must check it before use.
            return record;
        }


        /// <summary>
        /// 发送语音息
        /// </summary>
        /// <returns></returns>
        public async Task SendVoice(RecordInfo audioInfo)
        {
            // Hearing is pushed again before sending, so the pet stays in that behavior while
            // SendMessage awaits the upload.
            PetBehaviorManager.Instance.Push(PetBehavior.HEARING);
            await SendMessage(MsgType.AUDIO, audioInfo);
        }

        /// <summary>
        /// 发送文字消息
        /// </summary>
        /// <returns></returns>
        public async Task SendText(string msg)
        {
            // Null or empty text is logged and dropped before any send state is published.
            if (string.IsNullOrEmpty(msg))
            {
                LogUtil.LogInfo("要发送的文字不存在", true);
                return;
            }
            LogUtil.LogInfo("Send Text : " + msg, true);
            // Stops any audio that is playing before a new text goes out.
            AudioManager.StopPlayingAudio();
            // Clearing the id makes SendMessage create a fresh GUID, so a text never reuses an id
            // left over from a recording.
            Domain.Model.Global.CurrentClientMsgId = string.Empty;
            await SendMessage(MsgType.TEXT, new MessageConent { Content = msg });
        }

        /// <summary>
        /// Every failure, whether a thrown exception or a failed audio upload, goes through
        /// OnSendMessageFailure while the message id is still set. The finally block clears the id
        /// and the start screenshot only after that.
        /// </summary>
        public async Task SendMessage(MsgType type, Domain.Model.MessageConent msg)
        {
            try
            {
                LogUtil.LogInfo($"[SendMessage] Type={type}", true);
                // Sending is published first, so listeners see it even when the send fails later.
                _eventAggregator.GetEvent<ChatStateChangeEvent>().Publish(new ChatStateChange { State = ChatState.Sending, TimeStamp = DateTime.Now });

                // An existing id is reused so that earlier reports for the same message share it;
                // a new GUID is created only when none is set.
                if (string.IsNullOrEmpty(Domain.Model.Global.CurrentClientMsgId))
                {
                    Guid g = Guid.NewGuid();
                    Domain.Model.Global.CurrentClientMsgId = g.ToString();
                }

                long audioLength = 0;
                double audioDuration = 0;
               
                // Audio waits for the upload and includes timing in its SEND_MSG event; every
                // other type posts SEND_MSG at once, without timing fields.
                if (type == MsgType.AUDIO)
                {
                    // If the type is AUDIO but msg is not a RecordInfo, no SEND_MSG is posted, and
                    // both duration and size stay 0.
                    if (msg is RecordInfo recordInfo)
                    {
                        // Duration in milliseconds from the recording times; for example, a gap of
                        // 3.5 s gives 3500.
                        audioDuration = (recordInfo.RecordEndTime - recordInfo.RecordStartTime).TotalMilliseconds;
                        audioLength = recordInfo.AudioStream?.Length ?? 0;
                        
                        // The id is copied before the background task starts, so the SEND_MSG
                        // event inside it carries this message's id even if the shared value
                        // changes meanwhile.
                        string currentClientMsgId = Domain.Model.Global.CurrentClientMsgId;
                        string url = await Task.Run(async () =>
                        {
                            var last = DateTime.UtcNow;
                            // Timing starts here, so it measures only the wait left after
                            // recording ended. The log shows size in whole KB; for example, 51200
                            // bytes logs as 50kb.
                            var audioUrl = await recordInfo.UploadAudioTask;
                            double time = (DateTime.UtcNow - last).TotalMilliseconds;

                            LogUtil.LogInfo($"从结束录音到TOS完成上传耗时:{(int)time}ms,录音时长:{(int)audioDuration}ms,大小:{(int)(audioLength / 1024.0)}kb, sucess:{!string.IsNullOrEmpty(audioUrl)}", true);
                            // The audio stream is released once the upload wait ends, whether or
                            // not the upload succeeded.
                            recordInfo.ReleaseAudioStream();

                            // An empty url skips SEND_MSG and is returned as it is, so the caller
                            // reports the failure.
                            if (string.IsNullOrEmpty(audioUrl))
                            {
                                return audioUrl;
                            }

                            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_MSG, new JObject {
                                            { "context_id", currentClientMsgId },
                                            { "im_type", "windows-native" },
                                            { "content_type", type.ToString() },
                                            { "tos_duration", time },
                                            { "audio_duration", audioDuration },
                                            { "audio_file_size", audioLength },
                                            { "receive_id", Domain.Model.Global.CurrentCharaterId }});
                            return audioUrl;
                        });

                        // A failed upload reports the failure with the file size and returns
                        // early, which skips the reply timeout, the Live2D command and the success
                        // state; the finally block still runs.
                        if (string.IsNullOrEmpty(url))
                        {
                            OnSendMessageFailure(type, new Exception("上传文件到TOS失败"), audioLength);
                            return;
                        }
                    }
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.SEND_MSG, new JObject {
                        { "context_id", Domain.Model.Global.CurrentClientMsgId },
                        { "im_type", "windows-native" },
                        { "content_type", type.ToString() },
                        { "receive_id", Domain.Model.Global.CurrentCharaterId }
                    });
                }
                
                
                // Records a successful MessageSend before the handoff. is_game is true when the
                // second item of the current screenshot tuple is not empty.
                DataReporter.TrackEvent("MessageSend", new Dictionary<string, object>()
                {
                    { "chat_type", type == MsgType.AUDIO ? "快捷键语音" : "虚拟人头顶文字" },
                    { "is_game", !string.IsNullOrEmpty(ScreenshotManager.Instance.GetCurrentScreenshot().Item2) },
                    { "from", "Windows端原生"},
                    { "is_success", true },
                    { "failure_reason", "" },
                    { "character_id", Domain.Model.Global.CurrentCharaterId},
                    { "character_name", Domain.Model.Global.CurrentCharaterName},
                    { "figure_id", Global.CurrentFigureId ?? 0},
                    { "figure_name", Global.CurrentFigureName ?? ""},
                });


                // Posted with the id that was just ensured, so it matches the id used by the
                // events around it.
                ApiDataReqeuest.PostData(ApiDataEvents.SEND_MESSAGE_START, Domain.Model.Global.CurrentClientMsgId);
                
                // Arms the reply timeout. A later OnReciveMessage cancels it; otherwise the
                // timeout behavior runs after ChatMessageController.OutTime seconds.
                ChatMessageController.Instance.WaitingMessage(Domain.Model.Global.CurrentClientMsgId);
             

                // Text is sent in the text field and audio in file_uri, both taken from
                // msg.Content. The screenshot comes from the recording start for audio and from
                // the current capture for text.
                Live2DWebCmdManager.Instance.Push(new Live2DWebCmd
                {
                    MotionCmd = "SEND_MSG",
                    VolcMessage = new PetDesktopApp.Helper.EventBus.VolcMsgRequest
                    {
                        client_msg_id = Domain.Model.Global.CurrentClientMsgId,
                        content_type = (int)type,
                        text = type == MsgType.TEXT ? msg.Content : "",
                        file_uri = type == MsgType.AUDIO ? msg.Content : "",
                        audio_duration = audioDuration,
                        length = audioLength,
                        ext = new PetDesktopApp.Helper.EventBus.VolcMsgRequest.Ext
                        {
                            route = AuthorizeManager.Instance.ROUTE,
                            started_apps = new string[] { FocusAnalysisHelper.Instance.CurrentForegroundApp },
                            screenshot = type == MsgType.AUDIO ? AudioManager.CurrentAudioStartScreenshot : ScreenshotManager.Instance.GetCurrentScreenshot().Item2,
                        }

                    }
                });
                // Carries the message id, its type and the original message object.
                _eventAggregator.GetEvent<SendMessageEvent>().Publish(new SendMessageInfo
                {
                    MsgId = Domain.Model.Global.CurrentClientMsgId,
                    MasgType = type,
                    SendMessageText = msg
                });

                // This state means the message was handed off and is waiting for a reply, not that
                // a reply has arrived.
                _eventAggregator.GetEvent<ChatStateChangeEvent>().Publish(new ChatStateChange { State = ChatState.SendSucessWaitResponse, TimeStamp = DateTime.Now });
            }
            catch (Exception ex)
            {
                // No audio size is passed here, so the failure report leaves out audio_file_size.
                OnSendMessageFailure(type, ex);
            }
            finally
            {
                // Runs on every path, so the next send starts with no id and no leftover start
                // screenshot.
                Domain.Model.Global.CurrentClientMsgId = string.Empty;
                AudioManager.CurrentAudioStartScreenshot = null;
            }

        }


        /// <summary>
        /// Uses NAudio to read the total length in seconds of the audio file at the given path. A
        /// type other than audio, a null path or a read error gives 0; a read error is also logged.
        /// </summary>
        private static double GenerateAudioDuration(MsgType type, string ? content)
        {
            double duration = 0;
            if (type == MsgType.AUDIO)
            {
                if(content!=null)
                {
                    try
                    {
                        using (var reader = new NAudio.Wave.AudioFileReader(content))
                        {
                            duration = reader.TotalTime.TotalSeconds;
                        }
                    }
                    catch(Exception ex)
                    {
                        LogUtil.LogError("计算音频长度失败 ： " + ex.Message);
                    }
                }

            }
            return duration;
        }

        /// <summary>
        /// Reports a failed send to both analytics channels, the tracker and the log, then cancels
        /// the reply wait and returns the pet to breathing. The optional size and upload time are
        /// added only when they are given.
        /// </summary>
        private void OnSendMessageFailure(MsgType type, Exception e, long? audioLength = null, long? tosDuration=null)
        {

            // e.ToString() includes the exception type and stack trace, while failure_reason below
            // uses only the message.
            var reqBody = new JObject() { { "error_msg", e.ToString() }, { "receive_id", Domain.Model.Global.CurrentCharaterId } };
            if (audioLength.HasValue)
            {
                reqBody.Add("audio_file_size", audioLength);
            }
            if(tosDuration.HasValue)
            {
                reqBody.Add("tos_duration", tosDuration);
            }

            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_MSG_FAILURE, reqBody);
            ApiDataReqeuest.PostData(ApiDataEvents.SEND_MESSAGE_FAILURE, Domain.Model.Global.CurrentClientMsgId);

          
            // Uses the same fields as the success event, with is_success false and the exception
            // message as the reason.
            DataReporter.TrackEvent("MessageSendResult", new Dictionary<string, object>()
                {
                    { "chat_type", type == MsgType.AUDIO ? "快捷键语音" : "虚拟人头顶文字" },
                    { "is_game", !string.IsNullOrEmpty(ScreenshotManager.Instance.GetCurrentScreenshot().Item2) },
                    { "from", "Windows端原生"},
                    { "is_success", false },
                    { "failure_reason", e.Message },
                    { "character_id", Domain.Model.Global.CurrentCharaterId},
                    { "character_name", Domain.Model.Global.CurrentCharaterName},
                    { "figure_id", Global.CurrentFigureId ?? default},
                    { "figure_name", Global.CurrentFigureName ?? ""},
                });

            LogUtil.LogError(e, $"发送消息失败 ：  {e.Message}");
            // OnReciveMessage cancels any pending reply timeout, so the timeout behavior does not
            // also fire for a failed send; it skips the cancel only when the id is null.
            ChatMessageController.Instance.OnReciveMessage(Domain.Model.Global.CurrentClientMsgId);
            // Breathing replaces the hearing behavior pushed while recording or sending.
            PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);
            _eventAggregator.GetEvent<ChatStateChangeEvent>().Publish(new ChatStateChange { State = ChatState.SendFailed, TimeStamp = DateTime.Now });
        }



        /// <summary>
        /// Stops the message receiver, the focus analysis and the app watcher resolved from the
        /// Prism container.
        /// </summary>
        public void Dispose()
        {
            ChatMessageReciver.Stop();
            FocusAnalysisHelper.Instance.Stop();
            
            ContainerLocator.Container.Resolve<IAppWatch>().Stop();
        }
    }
}
