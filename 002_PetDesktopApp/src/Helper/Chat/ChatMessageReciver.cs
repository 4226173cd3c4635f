/*
 * Turns incoming chat replies into pet output: HandleVolcMsgStr parses message JSON, sorts each
 * reply into a kind, and pushes it with AudioManager.PullNewAudioToQueue. StartRecive runs a
 * background loop that takes items off AudioManager.AudioPlayQueue in order. For each item the
 * loop shows text as danmaku, a bubble, a video window or a thinking line, or it waits for the
 * audio download and plays it. Two static token sources control this: _cancelTokenSource ends the
 * loop (Stop, or a new StartRecive), and _playCancellTokenSource stops only the current playback
 * when StopTalkChanged fires. HandeVolcMsgSendResult handles the outcome of sending a message and
 * reports it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NAudio;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Status;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.GameAssistant;
using PetService.Http.Data;
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Assets.LanguageSourse;
using NAudio.CoreAudioApi;
using PetClient.Helper;
using System.IO;

namespace PetDesktopApp.Helper.Chat
{
    /// <summary>
    /// Every member is static, so the lock and both token sources are shared by all callers in the
    /// process.
    /// </summary>
    class ChatMessageReciver
    {
        /// <summary>
        /// Held whenever _playCancellTokenSource is cancelled, cleared or created, so the
        /// StopTalkChanged handler and the loop swap it under one lock.
        /// </summary>
        private static readonly object InnerLock = new object();
        /// <summary>
        /// Token for the consuming enumerator; replaced on each StartRecive and cancelled by Stop,
        /// which makes the blocked MoveNext throw OperationCanceledException.
        /// </summary>
        private static CancellationTokenSource _cancelTokenSource;
        /// <summary>
        /// Passed to AudioManager.Play for each item. After StopTalkChanged cancels it and sets it
        /// to null, the next item creates a new one, so a stop ends only the playback in progress
        /// and not the items queued behind it.
        /// </summary>
        private static CancellationTokenSource _playCancellTokenSource;

        /// <summary>
        /// 接收消息后，定时任务会轮询消息队列
        /// </summary>
        public static async void StartRecive()
        {
            // Cancelling the previous token ends any loop started earlier at its next MoveNext, so
            // a restart doesn't leave two consumers taking from one queue.
            _cancelTokenSource?.Cancel();
            _cancelTokenSource = new CancellationTokenSource();
            var cancelToken = _cancelTokenSource.Token;
            //订阅一个清理任务的事件
            Global.Container.Resolve<IEventAggregator>().GetEvent<StopTalkChanged>().Subscribe((() =>
            {
                // Only playback is cut off here. The queue loop keeps running and moves on to the
                // next item.
                LogUtil.LogInfo("Stop Talk", true);
                lock (InnerLock)
                {
                    _playCancellTokenSource?.Cancel();
                    _playCancellTokenSource = null;
                }

            }));
            // The blocking enumeration runs on a pool thread. Because StartRecive is async void,
            // it hands control back to its caller here, and the log and event below run only after
            // the loop ends.
            await Task.Run(async () =>
            {
                try
                {
                    //当队列中没有数据的时候  Current 为null 
                    //使用IEnumerator 接口之后 ， 当 BlockingCollection 无数据的时候会阻塞当前线程，并保持 Enumerator , 当队列中 有数据添加之后 会恢复
                    using (var it = AudioManager.AudioPlayQueue.GetConsumingEnumerable(cancelToken).GetEnumerator())
                    {
                        // Blocks while the queue is empty. It returns false only when the
                        // collection is marked complete for adding, and it throws when the token
                        // is cancelled.
                        while (it.MoveNext())
                        {

                            // Each item is taken once. Every path below ends in continue or at the
                            // end of the loop body, so nothing is put back into the queue.
                            var audioInfo = it.Current;
                            //一段信息安排之后，判断当前时候处于录音状态
                            //是的话 则丢弃这个消息
                            if (AudioManager.IsRecording())
                            {
                                // A reply that arrives while the user is recording is dropped for
                                // good, not delayed.
                                LogUtil.LogInfo("正在录音，跳过音频播放 : " + audioInfo.Key + "  \n  audio Text : " + audioInfo.AudioText, true);
                                continue;
                            }

                            LogUtil.Log2Volc("处理返回消息:  audio path : " + audioInfo.Key + "  \n  audio Text : " + audioInfo.AudioText);
                            // This one ChatMessage is the MsgHolder for every danmaku this item
                            // publishes, including each section raised during playback.
                            var chatMsg = new ChatMessage
                            {
                                MessageMergeId = audioInfo.MessageMergeId,
                                Link = audioInfo.Link?.Url,
                                RecommandTopic = audioInfo.RecommandTopic,
                            };

                            // 如果文本存在   向弹幕栏输出文本
                            if (audioInfo.AudioText?.Length > 0)
                            {
                                // A topic-recommendation item goes only to the logo bubble and to
                                // a RecommandTopic ReceiveMessageEvent. The continue then skips
                                // links and audio, so nothing plays for it even if an audio stream
                                // was queued.
                                if (!string.IsNullOrEmpty(audioInfo.RecommandTopic))
                                {
                                    //输出到Logo的气泡
                                    Application.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        // The UI push is queued with BeginInvoke, so the loop
                                        // doesn't wait for the bubble to be shown.
                                        SingletonBase<NotificationDispatcher>.Instance.PushNotification(NotificationType.Message, audioInfo.RecommandTopic);
                                    });

                                    // Published from the worker thread; subscribers that touch UI
                                    // must marshal for themselves.
                                    Global.Container.Resolve<IEventAggregator>().GetEvent<ReceiveMessageEvent>().Publish(new ReceiveMessageInfo
                                    {
                                        receiveMessageType = ReceiveMessageType.RecommandTopic,
                                        message = audioInfo.RecommandTopic,
                                    });
                                    //输出文字信息
                                    continue;
                                }

                                // The reply text is published before any audio handling. Listeners
                                // get it even when the audio is later skipped because of recording
                                // or fails to play.
                                Global.Container.Resolve<IEventAggregator>().GetEvent<ReceiveMessageEvent>()
                                    .Publish(new ReceiveMessageInfo
                                    {
                                        ContextId = audioInfo.ContextId,
                                        receiveMessageType = ReceiveMessageType.ReplyMessage,
                                        message = audioInfo.AudioText,
                                    });
                            }

                            // A video link takes the place of audio for this item: the audio
                            // stream, if any, is never awaited or played in this branch.
                            if (audioInfo.Link?.Type == "html_video")
                            {
                                // Clearing Link only affects the danmaku's MsgHolder; the window
                                // below still reads the URL from audioInfo.Link.
                                chatMsg.Link = null;
                                // 这个地方添加弹幕
                                Global.Container.Resolve<IEventAggregator>().GetEvent<DanmakuEmitEvent>().Publish(
                                    new DanmakuEmitModel
                                    {
                                        MsgHolder = chatMsg,
                                        Section = new RichText { TextType = RichTextType.Text, Text = audioInfo.AudioText },
                                    }
                                );
                                //所有的界面  操作都必须在UI线程中
                                Application.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    // The as cast gives null unless Extra holds a
                                    // HtmlVideoExtraInfo. HandleVolcMsgStr puts that type in Extra
                                    // for html_video links.
                                    VideoPlayer.Show(GameAssistantTriggerType.Windows, audioInfo.Link.Url,
                                        audioInfo.Link.Extra as VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo, null);
                                });

                                // The pet goes back to its idle pose right away, since no voice
                                // playback follows for a video item.
                                PetEmotionsManager.Instance.Push(PetEmotions.NORMAL);
                                PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);
                                ChatStateChangeEventController.Push(new ChatStateChange
                                {
                                    State = ChatState.ReciveResponse,
                                    MsgExtType = audioInfo.MessageExtType,
                                    ChatTitle = audioInfo.ChatTitle,
                                    TimeStamp = DateTime.Now
                                });
                            }
                            else
                            {
                                //如果不是话题推荐    话题推荐除外
                                if (string.IsNullOrEmpty(audioInfo.RecommandTopic)&&
                                    //由话题推荐生成，且配置为不播放提示音
                                    audioInfo.GenerationSource?.Contains("RecommendTopic") == true &&
                                        !Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsPlayNotificationSound)
                                {
                                    // 这个地方添加弹幕
                                    Global.Container.Resolve<IEventAggregator>().GetEvent<DanmakuEmitEvent>().Publish(
                                        new DanmakuEmitModel
                                        {
                                            MsgHolder = chatMsg,
                                            Section = new RichText { TextType = RichTextType.Text, Text = audioInfo.AudioText },
                                        }
                                    );

                                    // This branch covers replies whose GenerationSource contains
                                    // "RecommendTopic" while notification sound is off and
                                    // RecommandTopic is empty. The text is shown as danmaku only,
                                    // matching how a silent topic recommendation looks.
                                    PetEmotionsManager.Instance.Push(PetEmotions.NORMAL);
                                    PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);

                                    ChatStateChangeEventController.Push(new ChatStateChange
                                    {
                                        State = ChatState.ReciveResponse,
                                        MsgExtType = audioInfo.MessageExtType,
                                        ChatTitle = audioInfo.ChatTitle,
                                        TimeStamp = DateTime.Now
                                    });

                                    // Skips the audio path completely, so a queued download for
                                    // this item is never awaited.
                                    continue;
                                }


                                //当没有音频时   应该直接发送文本到显示区域
                                //但还有一种  文本时 AudioStream 也为null 
                                //先判断文本是否能为null  然后在判断 AudioStream 和文本颜色
                                if (!string.IsNullOrEmpty(audioInfo.AudioText)
                                    && audioInfo.AudioStream == null
                                    && audioInfo.textShowType == TextShowType.NORMAL)
                                {
                                    //添加弹幕
                                    Global.Container.Resolve<IEventAggregator>().GetEvent<DanmakuEmitEvent>().Publish(
                                        new DanmakuEmitModel
                                        {
                                            MsgHolder = chatMsg,
                                            Section = new RichText { TextType = RichTextType.Text, Text = audioInfo.AudioText },
                                        }
                                    );
                                    // Plain text with no audio stream: it is shown as normal
                                    // danmaku and the pet goes straight back to idle.
                                    PetEmotionsManager.Instance.Push(PetEmotions.NORMAL);
                                    PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);

                                    LogUtil.LogInfo("收到的消息只有文本，没有语音", true);
                                    // After this state push, a toast follows only when
                                    // GenerationSource is non-null and lacks "RecommendTopic". For
                                    // a null source, ?.Contains(...) == false evaluates to false,
                                    // so no toast is shown.
                                    ChatStateChangeEventController.Push(new ChatStateChange
                                    {
                                        State = ChatState.ReciveResponse,
                                        MsgExtType = audioInfo.MessageExtType,
                                        ChatTitle = audioInfo.ChatTitle,
                                        TimeStamp = DateTime.Now
                                    });

                                    //如果不是推荐话题     推荐话题会触发  动作和表情的执行  ，     这些都没有也是  和文本推送重复
                                    if (audioInfo.GenerationSource?.Contains("RecommendTopic") == false)
                                    {
                                        //喵叽飞走了，记得留下消息
                                        Global.Container.Resolve<IEventAggregator>()
                                            .GetEvent<ToastMessageEvent>()
                                            .Publish(new ToastMessageArg { Message = Language.VoiceSystemBreak, HighestPriority = true });
                                    }

                                }
                                else if (audioInfo.AudioStream == null
                                         && audioInfo.textShowType == TextShowType.THINKING)
                                {
                                    // Thinking text without audio uses ThinkingText, so the
                                    // danmaku shows it apart from the final answer. No text check
                                    // is made, so an empty AudioText is still published.
                                    Global.Container.Resolve<IEventAggregator>().GetEvent<DanmakuEmitEvent>().Publish(
                                        new DanmakuEmitModel
                                        {
                                            MsgHolder = chatMsg,
                                            Section = new RichText { TextType = RichTextType.ThinkingText, Text = audioInfo.AudioText },
                                        }
                                    );
                                    PetEmotionsManager.Instance.Push(PetEmotions.NORMAL);
                                    PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);
                                    ChatStateChangeEventController.Push(new ChatStateChange
                                    {
                                        State = ChatState.ReciveResponse,
                                        MsgExtType = audioInfo.MessageExtType,
                                        ChatTitle = audioInfo.ChatTitle,
                                        TimeStamp = DateTime.Now
                                    });
                                }
                                else
                                {


                                    // Reached when an audio stream exists. It is also reached with
                                    // a null stream when the text is empty under NORMAL, or when
                                    // the show type is neither NORMAL nor THINKING; then no
                                    // download is awaited and playback below runs with the item as
                                    // is.
                                    try
                                    {

                                        //这个时候才需要去等待 下载任务完成 


                                        if (audioInfo.AudioStream != null)
                                        {
                                            // The download is awaited here, in queue order, so a
                                            // later item never plays before an earlier one whose
                                            // audio is still downloading.
                                            var audioStream = await audioInfo.AudioStream;
                                            //为什么在这个地方  下面有判断是否在录音     这个是因为 音频拉取的时间太长  而这个时候 正好用户在录音 那么就会出现问题了，需要在这里进一步判断
                                            if (AudioManager.IsRecording())
                                            {
                                                // Recording is checked again because the download
                                                // can take long enough for the user to start
                                                // recording in the meantime.
                                                LogUtil.LogInfo("正在录音，跳过音频播放 : " + audioInfo.Key + "  \n  audio Text : " + audioInfo.AudioText, true);
                                                continue;
                                            }
                                            //当文件不存在时   直接 continue   这里并没有做什么处理
                                            if (audioStream == null)
                                            {
                                                // A null result means the download produced no
                                                // audio. The item is dropped after PullAudioFail is
                                                // pushed, and the loop goes on.
                                                LogUtil.LogInfo("下载音频失败 : " + audioInfo.Key + " ", true);
                                                ChatStateChangeEventController.Push(new ChatStateChange
                                                {
                                                    State = ChatState.PullAudioFail,
                                                    TimeStamp = DateTime.Now
                                                });
                                                continue;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception while awaiting the download is only logged;
                                        // execution falls through to the animation and playback
                                        // steps below.
                                        LogUtil.LogError(ex, "pull audio Error");
                                    }


                                    // PetAnimation is SAYING for ordinary replies, SING for songs
                                    // and null for topic recommendations. The motion command is
                                    // the location followed by "_" and the behavior name, for
                                    // example ending in "_SAYING". An Emotion number with no
                                    // PetEmotions member becomes its digits in ExpressionCmd.
                                    if (audioInfo.PetAnimation.HasValue)
                                    {
                                        Web.Live2DWebCmdManager.Instance.Push(new Live2DWebCmd
                                        {
                                            MotionCmd = $"{PetStatusManager.Location}_{audioInfo.PetAnimation}",
                                            ExpressionCmd = ((PetEmotions)Enum.ToObject(typeof(PetEmotions), audioInfo.Emotion)).ToString(),
                                        });
                                    }
                                    try
                                    {
                                        //播放音频
                                        ApiDataReqeuest.PostData(ApiDataEvents.PLAY_WAVE, audioInfo.ContextId);
                                        VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_START, new JObject
                                        {
                                            ["context_id"] = audioInfo.ContextId,
                                        });

                                        // The token source is created lazily, because
                                        // StopTalkChanged leaves it null after cancelling the
                                        // previous playback.
                                        if (_playCancellTokenSource == null)
                                        {
                                            lock (InnerLock)
                                            {
                                                _playCancellTokenSource = new CancellationTokenSource();
                                            }
                                        }

                                        // Songs are queued with empty text, so they never push
                                        // PlayVoice.
                                        if (!string.IsNullOrEmpty(audioInfo.AudioText))
                                        {
                                            ChatStateChangeEventController.Push(new ChatStateChange
                                            {
                                                State = ChatState.PlayVoice,
                                                ChatTitle = audioInfo.ChatTitle,
                                                TimeStamp = DateTime.Now
                                            });
                                        }

                                        // An invalid output device throws into the catch below. It
                                        // is not an MmException, so no message box appears: the
                                        // failure is only reported and logged.
                                        if (!AudioManager.IsDeviceNumberValid(-1, DataFlow.Render))
                                        {
                                            throw new Exception(Language.an_error_occurred_while_selecting_an_audio_device_please_check_the_audio_input_and_output_device_on_your_computer_and_set_it_up);
                                        }

                                        //内部的await是为了  播放不是同步阻塞的    播放器有自己的线程

                                        await AudioManager.Play(audioInfo, -1, (sender, danmakuShowArgs) =>
                                        {
                                            // Raised by the player as playback moves on; each
                                            // section becomes a danmaku under the same chatMsg, so
                                            // text and voice appear together.
                                            Global.Container.Resolve<IEventAggregator>().GetEvent<DanmakuEmitEvent>().Publish(
                                                new DanmakuEmitModel
                                                {
                                                    MsgHolder = chatMsg,
                                                    Section = danmakuShowArgs
                                                }
                                            );
                                        }, _playCancellTokenSource.Token);

                                        // Sent only when Play returns normally. A throw skips it
                                        // and the failure events are sent instead.
                                        VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_END, new JObject
                                        {
                                            ["context_id"] = audioInfo.ContextId,
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        //MMResult Exception
                                        string msg = ex.Message;
                                        // Only BadDeviceId and AlreadyAllocated get their own
                                        // text; any other MmResult keeps ex.Message. Invoke with a
                                        // modal MessageBox blocks this loop until the user closes
                                        // the box, so later items wait.
                                        if (ex is MmException mmException)
                                        {

                                            switch (mmException.Result)
                                            {
                                                case MmResult.BadDeviceId:
                                                    msg = "选择音频设备时发生错误,请检查您电脑上是否有可用的音频输出设备并进行设置";
                                                    break;
                                                case MmResult.AlreadyAllocated:
                                                    msg = "音频输出被占用，可以使用文字沟通";

                                                    break;
                                            }


                                            //通过警告框简单显示
                                            Application.Current.Dispatcher.Invoke((System.Action)delegate
                                            {
                                                MessageBox.Show(msg);
                                            });
                                        }

                                        // The failure text sent here is the mapped msg, so the
                                        // reports carry the user-facing reason rather than the raw
                                        // exception text.
                                        ApiDataReqeuest.PostData(ApiDataEvents.PLAY_WAVE_FAILURE, audioInfo.ContextId, msg);
                                        VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_FAILURE, new JObject
                                        {
                                            ["msg"] = msg,
                                            ["context_id"] = audioInfo.ContextId,
                                        });
                                        LogUtil.LogError(ex, $"[Play Audio Error : {msg}]");
                                    }
                                    finally
                                    {
                                        // Runs after success or failure of playback, but not after
                                        // the continue statements in the download step above,
                                        // which sit in a different try.
                                        LogUtil.Log2Volc("Play end ......");

                                        //播放完成或失败  去更新UI状态，清除本地文件
                                        if (AudioManager.AudioPlayQueue.Count <= 0)
                                        {
                                            // Completion is pushed only when nothing is left in
                                            // the queue. For a reply split into three queued
                                            // parts, Count is 2 and then 1 after the first two, so
                                            // the state is pushed once, after the third.
                                            ChatStateChangeEventController.Push(new ChatStateChange
                                            {
                                                State = ChatState.PlayResponseVoiceComplete,
                                                TimeStamp = DateTime.Now
                                            });
                                        }
                                        //播放完成也去执行这个指令  不然可能不会清理微表情了
                                        if (!AudioManager.IsRecording())
                                        {
                                            // The idle pose is restored only if the item had an
                                            // animation and no recording has begun, so playback
                                            // ending doesn't override the recording pose.
                                            if (audioInfo.PetAnimation.HasValue)
                                            {
                                                PetEmotionsManager.Instance.Push(PetEmotions.NORMAL);
                                                PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // The inner catch treats any exception from Play as a play failure. This
                    // handler ends the whole loop, normally when the queue token is cancelled by
                    // Stop or by a new StartRecive.
                    VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_CANCEL);
                }
                catch (Exception e)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_PLAY_FAILURE, new JObject
                    {
                        ["msg"] = e.ToString()
                    });
                    //有关音频播放的 没有try catch 捕获错误
                    LogUtil.LogError(e, "ChatMessageRevice Task Exception : " + e.Message);
                    // Rethrowing out of an async void method leaves no task for a caller to
                    // observe. The log lines after the Task.Run don't run in that case.
                    throw;
                }

            });

            // Reached after the loop ends, either by completion or by the handled cancellation.
            LogUtil.Log2Volc("Queue foreach Task is End");
            VolcDataRequestManager.Instance.Post(VolcEvents.QUEUE_FOREACH_END);
        }

        /// <summary>
        /// Stops taking new items only. Audio that is playing finishes, because this token isn't
        /// passed to Play, and the loop exits at its next MoveNext.
        /// </summary>
        public static void Stop()
        {
            //取消 获取队列 中的监听
            _cancelTokenSource?.Cancel();

        }

        /// <summary>
        /// Every failure in parsing returns after a log entry and queues nothing. On success, the
        /// reply is queued first; an mp3 link then adds a song item after it. Because the method is
        /// async void, the song download runs after the caller has moved on.
        /// </summary>
        public static async void HandleVolcMsgStr(string? json)
        {
            // Null and empty input are refused before parsing, because Deserialize would throw on
            // them.
            if (json == null || json.Length == 0)
            {
                LogUtil.LogError("Handle Volc Msg From Live2d ,Msg is NUll ");
                return;
            }

            //文本消息的时候  audioURL 肯定为空了
            VolcMessageResponse? volcMessageResponse = null;
           
            try
            {
                // Parse errors of any kind end handling here, with only the exception message
                // logged.
                volcMessageResponse = JsonSerializer.Deserialize<VolcMessageResponse>(json);
            }
            catch (Exception ex)
            {
                LogUtil.LogError("Json Serializer VolcMsgResponse Failure : " + ex.Message);
                return;
            }
            
            if (volcMessageResponse == null)
            {
                LogUtil.LogError("VolcMsgResponse is NULL");
                return;
            }
            
            
            string? audioUrl = volcMessageResponse.AudioUrl;
            VolcMessageResponse.VolcMessage? volcMessage = null;

            // The reply details live in ext_json, which is itself a JSON string, so a message
            // without it can't be handled at all.
            if (volcMessageResponse.Ext.ExtJson == null)
            {
                LogUtil.LogError("ext_json is null");
                return;
            }
            //默认为普通消息
            MessageExtType finalMessageExtType = MessageExtType.Normal;

            //ext_json 类型为 jsonString 所以还要做一层解析
            try
            {
                // This second parse reads the nested JSON string into the message body that the
                // rest of the method works on.
                volcMessage = JsonSerializer.Deserialize<VolcMessageResponse.VolcMessage>(volcMessageResponse.Ext.ExtJson);
            }
            catch (Exception ex)
            {
                LogUtil.LogError("Json Serializer VolcMessage Failure : " + ex.Message);
                return;
            }

            if (volcMessage == null)
            {
                LogUtil.LogError("VolcMessage is NULL");
                return;
            }

            //如果是 文本消息，ext_Json 中没有文本信息，那么就为文本信息赋值
            if (volcMessageResponse.Type == 10001)
            {
                // When Type equals 10001, the item is marked TextMessage. The outer Text fills
                // AudioText only if ext_json left it empty.
                finalMessageExtType = MessageExtType.TextMessage;
                //文本消息 不播放语音 
                volcMessage.AudioText = string.IsNullOrEmpty(volcMessage.AudioText)
                    ? volcMessageResponse.Text
                    : volcMessage.AudioText;
            }

            // Called before the recording check, so a reply that is dropped below is still marked
            // as received.
            ChatMessageController.Instance.OnReciveMessage(volcMessage?.ContextId.ToString());
            //正在录音时  丢弃这条回复
            if (AudioManager.IsRecording())
            {
                // The drop is still reported with status "isRecording", so the report shows
                // replies that were discarded.
                VolcDataRequestManager.Instance.Post(VolcEvents.RECIVE_MSG,new JObject
                {
                    ["context_id"] = volcMessage.ContextId,
                    ["msg"] = volcMessage.AudioText,
                    ["statue"] = "isRecording",
                });

                LogUtil.LogError("正在录音的同时接收到服务端对应之前问题的回复，丢弃 ");
                return;
            }


            // The title is read once and travels with the queued item into every ChatStateChange
            // pushed for it.
            string? chatTitle = volcMessage.ChatTitle;

            //消息是 话题推荐生成 且配置为静音   则直接显示文本  和推荐效果一致
            if (volcMessage.GenerationSource?.Contains("RecommendTopic") == true &&
                !Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsPlayNotificationSound)
            {
                // The message kind is assigned several times, and later assignments win:
                // HtmlVideo, then RecommandTopic, then ThinkingMessage. For example, a MessageType
                // 1 message with text and SimpleStageCode 3 ends up as ThinkingMessage.
                finalMessageExtType = MessageExtType.RecommandTopic;
            }


            //这个 Json 有可能没有该字段
            VolcMessageResponse.VolcMessage.LinkContent? linkContent =
                volcMessage.Link_Content?.FirstOrDefault();

            string? mp3AudioUrl = null;

            // Only the first link entry is used. Types other than html_video and mp3 pass through
            // unchanged to the queued item.
            if (linkContent != null)
            {
                switch (linkContent.Type)
                {
                    //视频类型  需要修改 message 体内容 增加皮肤信息
                    case "html_video":
                        //Extra 反序列化前 是个 字符串  反序列化之后是 json  这里不方便处理   先序列化  再反序列化
                        var tmpExtrajsonStr = JsonSerializer.Serialize(linkContent.Extra);
                        // Extra is written back to JSON and read again as HtmlVideoExtraInfo. A
                        // null result becomes an empty instance, so Title and MessageClientId can
                        // always be set.
                        var htmlVideoExtraInfo = JsonSerializer.Deserialize<VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo>(tmpExtrajsonStr) ?? new VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo();

                        htmlVideoExtraInfo.Title = linkContent.Title;
                        htmlVideoExtraInfo.MessageClientId = volcMessageResponse.Ext?.MessageClientId;
                        // Extra is replaced in place, so the loop's as cast to HtmlVideoExtraInfo
                        // succeeds for this item.
                        linkContent.Extra = htmlVideoExtraInfo;
                        finalMessageExtType = MessageExtType.HtmlVideo;
                        break;
                    //旧的 mp3 
                    case "mp3":
                        // The URL is kept for the download step, and the link is cleared so the
                        // reply item plays like any other reply.
                        mp3AudioUrl = linkContent.Url;
                        //转换为 mp3 类型之后  不继续执行播放相关逻辑
                        linkContent = null;
                        break;
                }
            }

            // The text counts as a topic only when MessageType is 1. For example, type 1 with text
            // "hello" gives the topic "hello", while any other type gives null.
            var recommandTopic = volcMessage.AudioText;
            //非为 CHAT 推荐类型的话 话术文本就无效了
            if (volcMessage.MessageType != 1)
            {
                recommandTopic = null;
            }

            // Topic messages skip the receive reports that ordinary replies send in the else
            // branch.
            if (!string.IsNullOrEmpty(recommandTopic)) //消息类型是话题推荐
            {
                finalMessageExtType = MessageExtType.RecommandTopic;
                LogUtil.LogInfo("收到服务端推送的话题:" + recommandTopic, true);
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.RECIVE_MSG, new JObject
                {
                    ["context_id"] = volcMessage.ContextId,
                });
                ApiDataReqeuest.PostData(ApiDataEvents.RECIVE_MESSAGE, volcMessage.ContextId);
            }

            //流式状态收到的消息，那么字体颜色为灰白色
            //此时需要区分 连续消息的显示   哪里是思考过程，哪里是最终的返回消息
            var textShowType = TextShowType.NORMAL;
            //流式回答
            if (volcMessage.SimpleStageCode is 1 or 3)
            {
                // Stage codes 1 and 3 are shown as thinking text; any other code stays NORMAL.
                textShowType = TextShowType.THINKING;
                finalMessageExtType = MessageExtType.ThinkingMessage;
            }

            //这个地方完成了一个播放请求   那么应该OK
            AudioManager.PullNewAudioToQueue(filePath: audioUrl,
                audioText: volcMessage.AudioText,
                emotion: volcMessage.Emotion,
                petAnimation: string.IsNullOrEmpty(recommandTopic) ? PetBehavior.SAYING : null,
                link: linkContent,
                recommandTopic: recommandTopic,
                chatTitle: chatTitle,
                contextId: volcMessage.ContextId,
                generationSource: volcMessage.GenerationSource,
                messageMergeId: volcMessage.MessageMergeid,
                textShowType: textShowType,
                messageExtType: finalMessageExtType);

            // The reply has already been queued at this point, so a song always plays after the
            // reply text or voice.
            if (mp3AudioUrl != null)
            {
                // If the URL has no "/", LastIndexOf returns -1 and the whole URL becomes the
                // name. For ".../songs/a.mp3" the name is "a.mp3".
                var lastIndex = mp3AudioUrl.LastIndexOf("/");
                var dir = FileHelper.GetMusicDir();
                var musicName = mp3AudioUrl.Substring(lastIndex + 1);
                var path = Path.Join(dir, mp3AudioUrl.Substring(lastIndex + 1));
                // Rejects names that resolve outside the music folder, such as "..\x.mp3". The
                // reply queued above stays in the queue.
                if (!IsPathInsideDirectory(dir, path))
                {
                    LogUtil.LogError("歌曲文件名无效 : " + mp3AudioUrl);
                    return;
                }
                // A file already on disk is played from the local copy without downloading it
                // again.
                if (!File.Exists(path)) //文件不存在
                {
                    LogUtil.LogInfo("歌曲不存在 " + path, true);
                    VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOID_MUSIC, new JObject
                    {
                        ["mp3_url"] = mp3AudioUrl
                    });
                    // Start time in milliseconds, used to report cost_time once the download
                    // succeeds.
                    var start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    // A non-null result is used as the file path to play. On a null result nothing
                    // is queued and no failure event is sent.
                    var downloadRes = await CommonHelper.DonwnloadAsync(null, mp3AudioUrl!, path, 120);
                    if (downloadRes != null)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOID_MUSIC_SUCCESS, new JObject
                        {
                            ["mp3_url"] = mp3AudioUrl,
                            ["music_name"] = musicName,
                            ["cost_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - start
                        });
                        // Songs carry empty text and the SING animation. The loop therefore plays
                        // them without a PlayVoice state and restores the idle pose afterwards.
                        AudioManager.PullNewAudioToQueue
                        (filePath: downloadRes,
                            audioText: "",
                            emotion: 0,
                            petAnimation: PetBehavior.SING,
                            link: null,
                            recommandTopic: null,
                            chatTitle: null,
                            contextId: null,
                            generationSource: null,
                            messageMergeId: null,
                            textShowType: TextShowType.NORMAL,
                            messageExtType: MessageExtType.Normal);
                        LogUtil.LogInfo("SUCCESS", true);
                    }
                }
                else
                {
                    // The cached copy is queued at once and reported as already present.
                    VolcDataRequestManager.Instance.Post(VolcEvents.PLAY_MUSIC_EXITED, new JObject
                    {
                        ["mp3_url"] = mp3AudioUrl,
                        ["music_name"] = musicName,
                    });
                    LogUtil.LogInfo("歌曲已经存在 " + path + "，直接播放", true);
                    AudioManager.PullNewAudioToQueue
                    (filePath: path,
                        audioText: "",
                        emotion: 0,
                        petAnimation: PetBehavior.SING,
                        link: null,
                        recommandTopic: null,
                        chatTitle: null,
                        contextId: null,
                        generationSource: null,
                        messageMergeId: null,
                        textShowType: TextShowType.NORMAL,
                        messageExtType: MessageExtType.Normal);
                }
            }
        }

        /// <summary>
        /// Both paths are normalised to full paths and the base gets a trailing separator. Without
        /// it, "C:\music" would also match "C:\music2\x". An empty base means the current
        /// directory, case is ignored, and the length check refuses the base folder itself.
        /// </summary>
        private static bool IsPathInsideDirectory(string? baseDir, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                   && fullPath.Length > basePath.Length;
        }

        #region Handle Message  over

        /// <summary>
        /// Handles the outcome of sending a message. Success and failure each send their own
        /// reports, and MessageSendResult at the end is tracked for both.
        /// </summary>
        internal static void HandeVolcMsgSendResult(string resultJson)
        {
            // An empty result is ignored without logging or state change.
            if (string.IsNullOrEmpty(resultJson))
            {
                return;
            }
            var sendVolcMsgResult = System.Text.Json.JsonSerializer.Deserialize<SendVolcMsgResult>(resultJson);
            
            if (sendVolcMsgResult == null)
            {
                LogUtil.LogError("HandeVolcMsgSendResult JsonException: Failed to deserialize resultJson.");
                return; // return or handle as appropriate
            }
            
            string? clientMsgId =  sendVolcMsgResult.ClientMsgId;
            
            // On success only reporting happens. The pet and chat state are left as they are until
            // a reply arrives through HandleVolcMsgStr.
            if (sendVolcMsgResult.Success) //表示发送成功 等待请求响应结果
            {
                ApiDataReqeuest.PostData(ApiDataEvents.SEND_MESSAGE_END, clientMsgId);
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_MESSAGE_END, new JObject
                {
                    ["context_id"] = clientMsgId,
                    ["receive_id"] = Global.CurrentCharaterId

                });
                // is_game is true when the current screenshot's second value is non-empty. A
                // successful send therefore tracks two events: this one and MessageSendResult
                // below.
                DataReporter.TrackEvent("MessageSendSuccess", new Dictionary<string, object>
                {
                    ["chat_type"] = "",
                    ["is_game"] = !string.IsNullOrEmpty(ContinuousWorker<ScreenshotManager>.Instance.GetCurrentScreenshot().Item2),
                    ["from"] = "Windows端原生",
                    ["is_success"] = sendVolcMsgResult.Success,
                    ["failure_reason"] = sendVolcMsgResult.ErrorMsg,
                    ["character_id"] = Global.CurrentCharaterId,
                    ["character_name"] = Global.CurrentCharaterName,
                    ["figure_id"] = Global.CurrentFigureId ?? 0,
                    ["figure_name"] = Global.CurrentFigureName ?? ""
                });
                
            }
            else
            {
                // On failure the message is closed as if a reply had arrived, the pet goes idle
                // and SendFailed is pushed.
                ApiDataReqeuest.PostData(ApiDataEvents.SEND_MESSAGE_FAILURE, clientMsgId);
                //这个地方发送失败  渲染端不知道发送是失败   还是服务端返回超时了  这两种情况其实事件名应该不一样  
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_MSG_FAILURE, new JObject
                {
                    ["context_id"] = clientMsgId,
                    ["error_msg"] = sendVolcMsgResult?.ErrorMsg,
                    ["receive_id"] = Global.CurrentCharaterId
                });
                LogUtil.LogError("发送消息失败 ：  " + clientMsgId + "  msg : " + sendVolcMsgResult.ErrorMsg);
                // Same call as when a reply arrives, so the controller doesn't keep waiting for a
                // reply to a message that failed to send.
                ChatMessageController.Instance.OnReciveMessage(clientMsgId);
                //发送失败
                //待机
                PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);
              
                ChatStateChangeEventController.Push(new ChatStateChange()
                {
                    State = ChatState.SendFailed,
                    TimeStamp = DateTime.Now
                });
            }
            
            // Tracked for every parsed result, whether it succeeded or failed, with the same
            // fields as the success event.
            DataReporter.TrackEvent("MessageSendResult", new Dictionary<string, object>
            {
                ["chat_type"] = "",
                ["is_game"] = !string.IsNullOrEmpty(ContinuousWorker<ScreenshotManager>.Instance.GetCurrentScreenshot().Item2),
                ["from"] = "Windows端原生",
                ["is_success"] = sendVolcMsgResult.Success,
                ["failure_reason"] = sendVolcMsgResult.ErrorMsg,
                ["character_id"] = Global.CurrentCharaterId,
                ["character_name"] = Global.CurrentCharaterName,
                ["figure_id"] = Global.CurrentFigureId ?? 0,
                ["figure_name"] = Global.CurrentFigureName ?? ""
            });
        }

        #endregion
    }
}
