/*
 * Turns application events into analytics reports: the constructor subscribes handlers to Prism
 * event-aggregator events, and each handler builds an optional payload and passes it to
 * LZNativeCall.DataReport. ShowTimeStart is shared by the mode, character, day-boundary and
 * usage-time handlers to measure interactive usage in seconds. lastSendMsgId links an audio send
 * that has no text yet to a later IM update carrying its transcription. Periodic character-show
 * reports only start once a character-loaded event has arrived.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using PetDesktopApp.Helper.EventBus;
using static PetDesktopApp.Helper.Chat.VolcMessageResponse;
using Prism.Ioc;
using System.Windows;
using Prism.Events;
namespace PetDesktopApp.Domain.Business.Gardelor
{
    class LZDataReporter
    {
        /// <summary>
        /// Periodic show reporter; it is replaced on every character-loaded event.
        /// </summary>
        ContinuousWorker _characterReport;
        /// <summary>
        /// Unix-seconds start of the current usage interval; it is reset after each usage report
        /// and whenever interactive mode starts.
        /// </summary>
        long ShowTimeStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Id of the most recent audio send that was deferred because it had no text yet.
        /// </summary>
        string lastSendMsgId = string.Empty;
        public LZDataReporter()
        {
            // If the container is not available, the ?. chain skips every subscription and no
            // reports are ever sent.
            var Aggregator = ContainerLocator.Container?.Resolve<IEventAggregator>();
            Aggregator?.GetEvent<ChracterLoadedEvent>().Subscribe(CharacterShowBegin);
            Aggregator?.GetEvent<CharacterInteractiveEvent>().Subscribe(CharacterInteractive);
            Aggregator?.GetEvent<CirclePanelShowEvent>().Subscribe(CirclePanelShow);
            Aggregator?.GetEvent<CirclePanelClickEvent>().Subscribe(CirclePanelClick);
            Aggregator?.GetEvent<LZDialogMessageShowEvent>().Subscribe(LZDialogMessageShow);
            Aggregator?.GetEvent<LZDialogMessageResultEvent>().Subscribe(LZDialogMessageResult);
            Aggregator?.GetEvent<UsingCharactorChanged>().Subscribe(CharacterChange);
            Aggregator?.GetEvent<AppRunModeChangedEvent>().Subscribe(AppRunModeChanged);
            Aggregator?.GetEvent<CrossDayActiveEvent>().Subscribe(CrossDayActive);
            Aggregator?.GetEvent<DailyEndEvent>().Subscribe(DailyEnd);
            Aggregator?.GetEvent<ReciveUpdateImMessageEvent>().Subscribe(OnReciveUpdateImMessage);
            Aggregator?.GetEvent<SendMessageEvent>().Subscribe(SendMessageFinish);
            Aggregator?.GetEvent<ReceiveMessageEvent>().Subscribe(ReceiveMessage);
        }

        private void CharacterShowBegin()
        {
            
            // Stopping the previous worker keeps repeated load events from leaving several report
            // loops running at once.
            if(_characterReport != null)
            {
                _characterReport.Stop();
            }
            // Runs ReportCharacterShow on a 30-minute period.
            _characterReport = new ContinuousWorker(ContinuousWorker.TimerType.TaskLoop,TimeSpan.FromMinutes(30),ReportCharacterShow);
            _characterReport.Start();
        }
        private void ReportCharacterShow()
        {
            // The loop keeps running outside interactive mode but sends nothing until the mode
            // returns to Interactive.
            if(Global.RunModel == RunMode.Interactive)
            {
                // The anonymous object's property names come from the member names, for example
                // CurrentCharaterName and IntimavyLevel.
                Dictionary<string, object> infos = new()
                {
                    { "showType", new { Global.CurrentCharaterName,Global.Electricity,Global.IntimavyInfo.IntimavyLevel,Global.Coins,Global.Diamonds, Global.CurrentFigureName }}
                };
                LZNativeCall.DataReport(
                "LZ_teasePlaymates",
                "LZ_avatarsRoleShow",
                "pv",
               infos
                );
            }
        }
        /// <summary>
        /// Without an argument this reports a left click; clickType is the enum's integer value.
        /// </summary>
        private void CharacterInteractive(CharacterInteractiveType interactionType = CharacterInteractiveType.LeftClick)
        {
            Dictionary<string, object> infos = new()
            {
                { "clickType", (int)interactionType}
            };
            LZNativeCall.DataReport(
                     "LZ_teasePlaymates",
                     "LZ_avatarsRoleInteractiveClick",
                     "click",
                    infos
            );
        }
        private void CirclePanelShow()
        {
            LZNativeCall.DataReport(
                    "LZ_teasePlaymates",
                    "LZ_avatarsRoleQuickMenuShow",
                    "pv",
                    null
                    );
        }
        private void CirclePanelClick(circlePanelClickType clickInfo)
        {
            Dictionary<string, object> infos = new()
            {
                { "clickType", (int)clickInfo}
            };
            LZNativeCall.DataReport(
                    "LZ_teasePlaymates",
                    "LZ_avatarsRoleQuickMenuClick",
                    "click",
                    infos
                    );
        }
        private void LZDialogMessageShow(string showType)
        {
            // Only this show type is reported; any other string is ignored.
            if(showType == "TurnOffPopupShow")
            {
                LZNativeCall.DataReport(
                        "LZ_teasePlaymates",
                        "LZ_avatarsRoleTurnOffPopupShow",
                        "pv",
                        null
                        );
            }
        }
        private void LZDialogMessageResult(MessageBoxResult dialogResualt)
        {
            int resultType ;
            // OK maps to 1; every other result, including Cancel and None, maps to 2.
            if (dialogResualt == System.Windows.MessageBoxResult.OK)
            {
                resultType = 1;
            }
            else
            {
                resultType = 2;
            }
            Dictionary<string, object> infos = new()
            {
                { "clickType", resultType}
            };
            LZNativeCall.DataReport(
                        "LZ_teasePlaymates",
                        "LZ_avatarsRoleTurnOffPopupClick",
                        "click",
                        infos
                        );

        }
        private void CharacterChange()
        {
            // A character change closes the current usage interval with a report and starts a new
            // one.
            ReportCharacterUsingTime();
        }
        private void AppRunModeChanged(RunMode mode)
        {
            // Entering interactive mode only restarts the clock; any other mode reports the time
            // elapsed since the last start.
            if (mode == RunMode.Interactive)
            {
                ShowTimeStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            else
            {
                ReportCharacterUsingTime();
            }
        }
        private void ReportCharacterUsingTime()
        {
            // For example, with a start of 1000 and a current time of 1600, the reported time is
            // 600 seconds.
            long time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ShowTimeStart;
            Dictionary<string, object> infos = new()
            {
                { "detail", new { time, Global.CurrentCharaterName,Global.CurrentFigureName }}
            };
            LZNativeCall.DataReport(
                    "LZ_teasePlaymates",
                    "LZ_avatarsRoleTime",
                    "pv",
                  infos
                    );
            // Resetting here stops consecutive reports from counting the same seconds twice.
            ShowTimeStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private void DailyEnd()
        { 
            // The end of a day counts as leaving interactive mode, so the usage so far is reported
            // and the clock resets.
            AppRunModeChanged(RunMode.Background);
        }

        private void CrossDayActive()
        { 
            // A new day restarts the clock without sending a report.
            AppRunModeChanged(RunMode.Interactive);
        }
        private void OnReciveUpdateImMessage(JObject jsonObject)
        {
            try
            {
                // A missing key fails when it is indexed, and the catch below logs it;
                // CurrentClientMsgId is set before the ext_json parse, so it stays updated even if
                // that parse fails.
                var msgId = jsonObject["param"]["ext"]["s:client_message_id"].ToString();
                Global.CurrentClientMsgId = msgId;
                var msgText = jsonObject["param"]["ext"]["mc:ext_json"].ToString();
                var responseText = JsonSerializer.Deserialize<VolcMessage?>(msgText);
                // The report is sent only when transcription text is present and the id matches
                // the deferred audio send; passing the text back through SendMessageFinish lets
                // the send pass the audio filter, unless the text itself starts with "audio/".
                if (string.IsNullOrEmpty(responseText?.AudioText) == false && msgId == lastSendMsgId)
                {
                    SendMessageFinish(new SendMessageInfo()
                    {
                        MasgType = VolcMsgRequest.MsgType.AUDIO,
                        MsgId = msgId,
                        SendMessageText = new MessageConent()
                        {
                            Content = responseText.AudioText
                        }
                    }
);
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "处理UpdateImMessage失败");
            }
        }
        private void SendMessageFinish(SendMessageInfo info)
        {
            // An audio send with empty content, or with content starting "audio/", is not reported
            // yet; only its id is kept for the matching IM update.
            if(info.MasgType == VolcMsgRequest.MsgType.AUDIO&&(string.IsNullOrEmpty(info.SendMessageText.Content) || info.SendMessageText.Content.StartsWith("audio/")))
            {
                lastSendMsgId = info.MsgId;
                return;
            }
            Dictionary<string, object> infos = new()
            {
                { "detail", new { info.SendMessageText.Content, msgType = info.MasgType == VolcMsgRequest.MsgType.AUDIO?1:2, info.MsgId }}
            };
            LZNativeCall.DataReport(
                    "LZ_teasePlaymates",
                    "LZ_avatarsRoleDialogBoxSendClick",
                    "click",
                    infos
                );
        }
        private void ReceiveMessage(ReceiveMessageInfo info)
        {
            Dictionary<string, object> infos = new()
            {
                { "detail", new { info.message, replyType = (info.receiveMessageType ==  ReceiveMessageType.ReplyMessage&& string.IsNullOrEmpty(info.ContextId) == false)?1:2, ContextId = info.ContextId??"" }}
            };
            LZNativeCall.DataReport(
                    "LZ_teasePlaymates",
                    "LZ_avatarsRoleDialogBoxReplyShow",
                    "pv",
                    infos
                );
        }
    }
}
