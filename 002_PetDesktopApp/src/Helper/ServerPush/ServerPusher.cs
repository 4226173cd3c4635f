/*
 * Receives server push messages as JSON strings, forwards each raw message to the listener for the
 * current product channel, then reads its cmd field and hands the same string to one handler per
 * command. Each handler deserializes its own payload type and then updates shared Global state,
 * publishes Prism events for the UI, plays voices and GIFs, and posts tracking events through
 * VolcDataRequestManager or DataReporter. The coin, diamond, electricity and intimacy handlers
 * re-fetch the value from the server instead of applying the pushed delta. They keep one
 * CancellationTokenSource per value, so a newer push cancels an older refresh that has not started
 * yet. Of all the handlers, only the task-finished and online-devices ones return early for
 * history messages, and exceptions a handler does not catch itself end in the entry method's
 * catch.
 */
using System.Text.Json;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.NotificationWindow;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using PetDesktopApp.Web;
using PetDesktopApp.Domain.Business.Gardelor;
using PetService.Http.Character;
using PetService.Http.Login;
using Prism.Events;
using Prism.Ioc;
using PetService.Http;
using PetService;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using Newtonsoft.Json.Linq;

namespace PetDesktopApp.Helper.ServerPush
{
    /// <summary>
    /// All members are static, so LoginTime and the cancellation sources are shared by every push
    /// handled in the process, whichever thread delivers it.
    /// </summary>
    public class ServerPusher
    {

        /// <summary>
        /// Lower bound for online_devices handling: kick notices whose EventTimeStamp is earlier
        /// than this value are ignored. It is compared directly with the server's timestamp, so
        /// both must use the same unit. While it is still 0, no notice with a non-negative
        /// timestamp is filtered by time.
        /// </summary>
        public static long LoginTime { get; set; } // 登录时间

        /// <summary>
        /// Declared async void, so callers cannot await it, and pushes that arrive close together
        /// interleave at each await. The enclosing try/catch is what stops an exception from a
        /// handler from escaping onto the synchronization context, because awaited handler failures
        /// are rethrown inside it.
        /// </summary>
        public static async void OnServerMessagePush(string message, bool? isHistory)
        {
            try
            {
                // The raw string is forwarded before any parsing, so the LZ page or the sydavik
                // subscribers also receive messages that later fail to deserialize. If forwarding
                // throws, the dispatch below is skipped for that message.
                if (Config.ProductType == Config.ProductChannel.LZ)
                {
                    LZController.Instance.NotifyToGardelorH5("im_push", new { message = message, isHistory = isHistory });
                }
                else if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    // A null isHistory is published as false on the global event, while the
                    // handlers below still receive the nullable value.
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GlobalImPushEvent>().Publish(new PetDesktopApp.Domain.Model.CommonClassManage.GlobalImPushMessage { Message = message, IsHistory = isHistory ?? false });
                }

                // Only the cmd field is read here; every handler deserializes the full string
                // again into its own type. JSON null, or a cmd that matches no case, falls through
                // the switch and the message is not handled further.
                var task = JsonSerializer.Deserialize<MessageCmd>(message);

                switch (task?.Cmd)
                {
                    case "online_devices": // 同账号异地登录
                        HandleOnlineDevices(message, isHistory);
                        break;
                    // Balance handlers are awaited so that failures inside their refresh tasks
                    // surface in this method's catch rather than being lost.
                    case "change_coins":
                        await HandleChangeCoins(message, isHistory);
                        break;
                    case "change_attribute_value":
                        await HandleChangeAttributeValue(message, isHistory);
                        break;

                    // Awaited for the same reason; the passport variant below is synchronous.
                    case "pay_success":
                        await HandlePaySuccess(message, isHistory);
                        break;


                    case "pay_passport_success":
                        HandlePayPassportSuccess(message, isHistory);
                        break;

                    //         记录台词发音事件API
                    case "game_cv_event":
                        // Only publishes the raw string; any parsing is left to the subscribers.
                        HandleGameCvEvent(message, isHistory);
                        break;

                    //         记录完成任务事件API
                    case "task_finished":
                        HandleTaskFinish(message, isHistory);
                        break;
                    case "task_finished:game_cv_event":
                        HandleTaskFinishForGameCV(message, isHistory);
                        break;
                    case "medal_obtained": // 新勋章获取
                        HandleMedalObtained(message, isHistory);
                        break;
                    case "user_claim_activity_package":
                        HandleUserClaimActivityPackage(message, isHistory);
                        break;
                    case "change_diamonds":
                        await HandleChangeDiamonds(message, isHistory);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in forwarding, parsing or an awaited handler is logged with the raw
                // message and reported under the deserialisation event with the full exception
                // text. The message is then dropped without a retry.
                LogUtil.LogError("Error:" + ex.Message + "，Message：" + message);
                VolcDataRequestManager.Instance.Post(VolcEvents.IM_JSON_DESERIALISATION, new JObject()
                {
                    {"type","fail" },
                    {"Error",ex.ToString() }
                });
            }
        }

        /// <summary>
        /// One source per refreshed value. Each handler cancels and replaces only its own source,
        /// so a coin push never cancels a pending diamond, electricity or intimacy refresh.
        /// </summary>
        static CancellationTokenSource? cancellationCoins;
        static CancellationTokenSource? cancellationDiamonds;
        static CancellationTokenSource? cancellationElectricity;
        static CancellationTokenSource? cancellationIntimacy;
        /// <summary>
        /// Copies of the current sources' tokens, handed to Task.Run. Task.Run honours the token
        /// only before the delegate starts, so cancelling stops a queued refresh but not one
        /// already waiting on the server. A refresh cancelled before it starts makes its awaiting
        /// call throw, and the entry method's catch reports it.
        /// </summary>
        static CancellationToken ctnDiamonds;
        static CancellationToken ctnCoins;

        static CancellationToken ctnElectricity;
        static CancellationToken ctnIntimacy;


        private static void HandleGameCvEvent(string message, bool? isHistory)
        {
            // Publishes the unparsed JSON string, so GameCvEvent subscribers must decode the
            // payload themselves.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GameCvEvent>().Publish(message);
        }

        private static void HandleTaskFinish(string message, bool? isHistory)
        {
            // Deserialized before the history check, so a malformed history message still throws
            // into the entry method's catch.
            var task = JsonSerializer.Deserialize<GetTaskInfo>(message);

            var webSocketInfo = new WebSocketInfo();
            // History replays must not raise task notifications or tracking again; only live
            // pushes continue.
            if (isHistory.GetValueOrDefault())
                return;
            webSocketInfo.TaskID = task.Payload.TaskId;
            webSocketInfo.UserTaskID = task.Payload.UserTaskId;
            // Languages other than zh, ja and en leave TaskTitle at its default value.
            if (AuthorizeManager.Instance.Lan == "zh")
                webSocketInfo.TaskTitle = task.Payload.TaskTitle;
            else if (AuthorizeManager.Instance.Lan == "ja")
                webSocketInfo.TaskTitle = task.Payload.TaskTitle_JA;
            else if (AuthorizeManager.Instance.Lan == "en")
                webSocketInfo.TaskTitle = task.Payload.TaskTitle_EN;

            webSocketInfo.TaskIcon = task.Payload.IconUrl;
            webSocketInfo.TaskCoins = task.Payload.Coins;
            webSocketInfo.TaskType = task.Payload.TaskType;
            webSocketInfo.TaskExp = task.Payload.Exp;
            webSocketInfo.received = 1;
            // The notification event gets the full built info, while the list refresh gets only
            // the task id and type, so the task list reloads its own data.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<WebSocketTaskInform>().Publish(webSocketInfo);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Publish(new NotifityTaskInfo() { TaskId = task.Payload.TaskId, TaskType = task.Payload.TaskType });
            IContainerProvider containerProvider = ContainerLocator.Container;
            // The null-conditionals let this step pass silently when the container or the resolved
            // view model is null.
            containerProvider?.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus();

            //埋点任务完成事件上报
            VolcDataRequestManager.Instance.Post(VolcEvents.Task_Finish, new JObject()
            {
                {"TaskID",task.Payload.TaskId },
                {"UserTaskID",task.Payload.UserTaskId },
                {"TaskCoins",task.Payload.Coins },
                {"TaskExp",task.Payload.Exp },
            });
        }

        private static void HandleTaskFinishForGameCV(string message, bool? isHistory)
        {
            var productChannelEnum = Config.ProductType;
        }

        /// <summary>
        /// 新勋章
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isHistory"></param>
        static void HandleMedalObtained(string message, bool? isHistory)
        {
            // Medal notices are shown for history messages too, since isHistory is never checked
            // here.
            IContainerProvider containerProvider = ContainerLocator.Container;
            containerProvider?.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus();

            var result = JsonSerializer.Deserialize<GetMedalInfo>(message);
            MedalMsgInfo notice = new MedalMsgInfo();
            notice.MsgType = 0;
            // A missing MedalId becomes 0 in the notice.
            notice.TypeId = result.Payload.MedalId.GetValueOrDefault();
            notice.MsgIcon = result.Payload.IconUrl;
            // The title comes from the localized resource, while the content uses the payload's
            // per-language title. Languages other than zh, ja and en leave MsgContent unset.
            notice.MsgTitle = Language.EarnANewMedal;

            if (AuthorizeManager.Instance.Lan == "zh")
                notice.MsgContent = result.Payload.Title;
            else if (AuthorizeManager.Instance.Lan == "ja")
                notice.MsgContent = result.Payload.Title_Ja;
            else if (AuthorizeManager.Instance.Lan == "en")
                notice.MsgContent = result.Payload.Title_En;

            // The notice goes out through the event aggregator, unlike activity notices, which are
            // shown directly through ActivityNotificationHelper.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ReciveMedalMsgEvent>().Publish(notice);

            IContainerProvider containerProvider2 = ContainerLocator.Container;
            if (containerProvider2 == null)
            {
                return;
            }
            containerProvider2.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus();
        }

        // 处理活动礼包通知
        static void HandleUserClaimActivityPackage(string message, bool? isHistory)
        {
            // Every field is read through null-conditionals with fallbacks, so even a message
            // without a payload still produces a notice with MsgType 2, TypeId 0 and an empty
            // icon.
            var result = JsonSerializer.Deserialize<GetActivityProgressPayload>(message);
            var notice = new MedalMsgInfo()
            {
                MsgType = result?.Payload?.ButtonType ?? 2,
                TypeId = result?.Payload?.ActivityId ?? 0,
                MsgIcon = result?.Payload?.ActivityIcon ?? ""
            };

            // Title and content stay null for languages other than zh, ja and en.
            if (AuthorizeManager.Instance.Lan == "zh")
            {
                notice.MsgTitle = result?.Payload?.ActivityTitle ?? "";
                notice.MsgContent = result?.Payload?.ActivityContent ?? "";
            }
            else if (AuthorizeManager.Instance.Lan == "ja")
            {
                notice.MsgTitle = result?.Payload?.ActivityTitleJa ?? "";
                notice.MsgContent = result?.Payload?.ActivityContentJa ?? "";
            }
            else if (AuthorizeManager.Instance.Lan == "en")
            {
                notice.MsgTitle = result?.Payload?.ActivityTitleEn ?? "";
                notice.MsgContent = result?.Payload?.ActivityContentEn ?? "";
            }

            // Shown directly without an event, and regardless of isHistory.
            ActivityNotificationHelper.Instance.ShowActivityNotification(notice);
        }

        static async Task HandleChangeDiamonds(string message, bool? isHistory)
        {
            var changeDiamond = JsonSerializer.Deserialize<GetChangeDiamonds>(message);

            var jObject = new JObject();

            // TrackingInfo is turned back into text and re-read with Newtonsoft as a
            // string-to-object map, and each top-level pair is copied into the report. For
            // example, {"a":1,"b":"x"} yields a=1 and b="x" next to change_diamonds_value.
            if (changeDiamond?.Payload.TrackingInfo != null)
            {
                try
                {
                    foreach (var item in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(changeDiamond?.Payload.TrackingInfo.ToString()))
                    {
                        jObject[item.Key] = JToken.FromObject(item.Value);
                    }
                }
                catch (Exception ex)
                {
                    // A malformed TrackingInfo only loses the extra fields; the diamond report
                    // below is still posted.
                    LogUtil.LogError(ex, "change_diamonds Convert Error:");
                }
            }

            // Written after the copied fields, so it overwrites a tracking key of the same name. A
            // null change converts to 0 through Convert.ToDecimal.
            jObject["change_diamonds_value"] = Convert.ToDecimal(changeDiamond?.Payload.ChangeDiamonds);
            VolcDataRequestManager.Instance.Post(VolcEvents.ChangeDiamonds, jObject);

            // A zero change skips the refresh. Otherwise the stored balance is replaced by the
            // server's value rather than adjusted by the delta.
            if (changeDiamond != null
                && Convert.ToDecimal(changeDiamond.Payload.ChangeDiamonds) != 0)
            {
                // Cancel must precede Dispose, because a disposed source can no longer be
                // cancelled. The new source then becomes the one a later diamond push will cancel.
                cancellationDiamonds?.Cancel();
                cancellationDiamonds?.Dispose();
                cancellationDiamonds = new CancellationTokenSource();
                ctnDiamonds = cancellationDiamonds.Token;
                await Task.Run(async () =>
                {
                    // The lambda runs on the thread pool but is awaited, so this handler moves on
                    // to the GIF step only after Global.Diamonds is set or the failure is
                    // reported.
                    var userInfo = await User.GetInfo();
                    if (userInfo == null || userInfo.ErrorCode != 0)
                    {
                        var jbuilder = new JObject();
                        jbuilder["ErrorCode"] = userInfo?.ErrorCode;
                        jbuilder["message"] = userInfo?.ErrorMessage;
                        // Error code and message are taken null-safely, so a null response reports
                        // both as null.
                        VolcDataRequestManager.Instance.Post(VolcEvents.Update_Diamonds_failed, jbuilder);
                        return;
                    }

                    // A null Diamonds value is stored as the string "0".
                    Global.Diamonds = userInfo.Data.Diamonds ?? "0";
                }, ctnDiamonds);
            }

            //播放礼物gif
            if (Convert.ToDecimal(changeDiamond.Payload.ChangeDiamonds) > 0 && changeDiamond.Payload.ChangeType.GetValueOrDefault() == 1402)
            {
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
            {
                GIFName = "PurchaseDiamoinds",
                GIFPosition = 2,
                GIFStyle = 3
            }
            };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changeDiamond.Payload.ChangeDiamonds) > 0 && changeDiamond.Payload.ChangeType.GetValueOrDefault() == 1601)
            {
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
            {
                GIFName = "PurchaseDiamoinds",
                GIFPosition = 2,
                GIFStyle = 3
            }
            };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changeDiamond.Payload.ChangeDiamonds) > 0 && (!changeDiamond.Payload.IsRecharge.GetValueOrDefault()))
            {
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
            {
                GIFName = "PurchaseDiamoinds",
                GIFPosition = 2,
                GIFStyle = 3
            }
            };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changeDiamond.Payload.ChangeDiamonds) > 0 && (changeDiamond.Payload.IsRecharge.GetValueOrDefault()))
            {
                // Of the four branches, only this one adds a voice; the GIF name, position and
                // style are the same in all of them.
                VoiceManager.RandomPlayVoice("coin_purchase", false, -1, -1, -1);
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
                {
                    GIFName = "PurchaseDiamoinds",
                    GIFPosition = 2,
                    GIFStyle = 3
                }
                };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
        }

        private static async Task HandleChangeCoins(string message, bool? isHistory)
        {
            // Uses the same refresh-then-animate sequence as the diamond handler, but without the
            // tracking-info copy.
            var changecoin = JsonSerializer.Deserialize<GetChangeCoin>(message);

            // A zero change skips the server refresh, but still goes through the branch chain
            // below, where it matches no branch.
            if (changecoin != null
                && Convert.ToDecimal(changecoin.Payload.ChangeCoins) != 0)
            {
                // Replaces only the coin source, leaving pending diamond, electricity and intimacy
                // refreshes untouched.
                cancellationCoins?.Cancel();
                cancellationCoins?.Dispose();
                cancellationCoins = new CancellationTokenSource();
                ctnCoins = cancellationCoins.Token;
                await Task.Run(async () =>
                {
                    var userInfo = await User.GetInfo();
                    if (userInfo == null || userInfo.ErrorCode != 0)
                    {
                        JObject json = new JObject();
                        json["ErrorCode"] = userInfo?.ErrorCode;
                        json["message"] = userInfo?.ErrorMessage;
                        // On failure the stored coin value keeps its previous amount, and only the
                        // failure event is posted.
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_FAILED, json);
                        return;
                    }

                    // Stores the server's coin value as returned, with no fallback for null.
                    Global.Coins = userInfo.Data.Coins;
                }, ctnCoins);
            }

            // Branch order decides the reported source: ChangeType 1402 and 1601 are tested before
            // IsRecharge, so such a change is never reported as task or recharge. For example, +50
            // with ChangeType 1601 and IsRecharge true reports GetLimitPackage and plays
            // package_reward.
            if (Convert.ToDecimal(changecoin.Payload.ChangeCoins) > 0 && changecoin.Payload.ChangeType == 1402)
            {
                //埋点码点发放成功事件上报 购买套装后余额增加
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_SUCCEED, new JObject() { { "From", "BuyPackage" } });

                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
                {
                    GIFName = "PurchaseCoin ",
                    GIFPosition = 2,
                    GIFStyle = 2
                }
                };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changecoin.Payload.ChangeCoins) > 0 && changecoin.Payload.ChangeType == 1601)
            {
                //埋点码点发放成功事件上报 获得限时套装后余额增加
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_SUCCEED, new JObject() { { "From", "GetLimitPackage" } });
                // Only the 1601 branch plays package_reward; the 1402 branch before it reports and
                // animates without a voice.
                VoiceManager.RandomPlayVoice("package_reward", false, -1, -1, -1);
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
                {
                    GIFName = "PurchaseCoin ",
                    GIFPosition = 2,
                    GIFStyle = 2
                }
                };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changecoin.Payload.ChangeCoins) > 0 && (!changecoin.Payload.IsRecharge))
            {
                //埋点码点发放成功事件上报 任务奖励/成就勋章奖励
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_SUCCEED, new JObject() { { "From", "task" } });

                // The only branch that uses the GetCoin GIF with style 1; the purchase branches
                // use style 2.
                VoiceManager.RandomPlayVoice("claim_coin", false, -1, -1, -1);
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
                {
                    GIFName = "GetCoin",
                    GIFPosition = 2,
                    GIFStyle = 1
                }
                };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changecoin.Payload.ChangeCoins) > 0 && (changecoin.Payload.IsRecharge))
            {
                //埋点码点发放成功事件上报 充值后余额增加
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_SUCCEED, new JObject() { { "From", "recharge" } });

                // Recharges play coin_purchase, the same voice the diamond handler uses for
                // recharges.
                VoiceManager.RandomPlayVoice("coin_purchase", false, -1, -1, -1);
                var gifInfo = new MultiGIFPlayInfo[]{new MultiGIFPlayInfo()
                {
                    GIFName = "PurchaseCoin",
                    GIFPosition = 2,
                    GIFStyle = 2
                }
                };
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(gifInfo);
            }
            else if (Convert.ToDecimal(changecoin.Payload.ChangeCoins) < 0)
            {
                //埋点码点发放成功事件上报 购物后钱包余额减少
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_COINS_SUCCEED, new JObject() { { "From", "shopping" } });
            }
        }

        /// <summary>
        /// 同一账户在其他设备登录时，将当前设备踢出登录
        /// </summary>
        /// <param name="message"></param>
        private static void HandleOnlineDevices(string message, bool? isHistory)
        {
            // A replayed history notice must not log out the current session.
            if (isHistory.GetValueOrDefault())
                return;

            OnlineDeviceCmd onlineDeviceCmd = JsonSerializer.Deserialize<OnlineDeviceCmd>(message);

            // A null message or an empty device list is ignored rather than treated as this device
            // being absent.
            if (onlineDeviceCmd == null || onlineDeviceCmd.Payload.OnlineDevices.Length == 0)
                return;
            // Notices stamped before this session's login are stale. For example, with LoginTime
            // 1000, a notice stamped 999 is skipped, while one stamped 1000 is processed.
            if (onlineDeviceCmd.Payload.EventTimeStamp < LoginTime)
                return;
            // The payload lists the devices that stay signed in, so this device is logged out only
            // when its native id is missing. For example, the list [A, B] on device C triggers the
            // exit path.
            if (!onlineDeviceCmd.Payload.OnlineDevices.Contains(DeviceIdHelper.NativeDeviceId.Value))
            {
                LogUtil.LogInfo("当前设备被踢出登录", true);
                // The platform source picks the exit path: the matched source gets LZExitEvent
                // with no message, and every other source gets LogOutEvent carrying the localized
                // reason.
                if (Global.PlatformSource == "legion-zone")
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LZExitEvent>().Publish();
                }
                else
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>()
                        .Publish(Language.TheAccountIsAlreadySignedInOnAnotherDevice);
                }
            }
        }

        /// <summary>
        /// Dispatches on OrderType. Every branch acts only when PayInfo.Platform is "windows", so
        /// payments from other platforms, and order types other than 1, 2, 4, 5 and 6, are only
        /// tracked.
        /// </summary>
        private static async Task HandlePaySuccess(string message, bool? isHistory)
        {
            var payCommand = JsonSerializer.Deserialize<PayCommand>(message);

            // Tracking runs first and independently of the order-type branches below.
            ReportPaymentResult(payCommand);

            if (payCommand != null)
            {
                // Order type 1 acts only when ItemInfo is missing or prints as empty; when item
                // info is attached, nothing but the tracking call runs.
                if (payCommand.Payload.OrderType == 1)
                {
                    //首充礼包支付成功后，需要把PayInfo信息传给静默购买，用于充值成功之后就可以获得该码点
                    if (payCommand.Payload.ItemInfo == null || string.IsNullOrEmpty(payCommand.Payload.ItemInfo.ToString()))
                    {
                        if (payCommand.Payload.PayInfo?.Platform == "windows")
                        {
                            // Carries only the trade number and the coin change; the item info is
                            // not passed on for this order type.
                            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySuccessMsg>()?.Publish(new PaySuccessInfo() 
                            {
                                OutTradeNo = payCommand.Payload.OutTradeNo,
                                ChangeCoins = payCommand.Payload.ChangeCoins
                            });
                            // item_type 0 with item_id taken from PackageId sets this report apart
                            // from the item purchases below, which send 1 and ItemId. Amounts are
                            // parsed as decimals, with "0" used for null.
                            VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                            {
                                {"item_type",0 },
                                {"item_id",payCommand.Payload.PackageId},
                                {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                                {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                                {"currency",payCommand.Payload.PayInfo.Currency},
                                {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                                {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                                {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                                {"platform",payCommand.Payload.PayInfo?.Platform},
                                {"order_no",payCommand.Payload.OutTradeNo },
                                {"order_type",payCommand.Payload.OrderType },
                                {"change_coins",payCommand.Payload.ChangeCoins },
                                {"package_id",payCommand.Payload.PackageId },
                                {"ActivityId",payCommand.Payload?.ActivityId??0 },
                            });
                        }
                    }
                }
                else if (payCommand.Payload.OrderType == 2 && payCommand.Payload.ItemInfo != null && !string.IsNullOrEmpty(payCommand.Payload.ItemInfo.ToString()))
                {
                    //直接购买支付成功后，需要把PayInfo信息传给静默购买，用于充值成功之后就可以获得该码点
                    if (payCommand.Payload.PayInfo?.Platform == "windows")
                    {
                        try
                        {
                            // The cast requires ItemInfo to hold a JsonElement at run time; any
                            // other type throws into the catch below.
                            JsonElement ele = (JsonElement)payCommand.Payload.ItemInfo;

                            // Parse the string into a mutable JSON node
                            JsonNode rootNode = JsonNode.Parse(ele.GetRawText());

                            //新版兼容将package_goods: -> type: goods:
                            if (rootNode is JsonObject rootObj)
                            {
                                // A payload that keeps its list under package_goods is rewritten
                                // so the loop and the subscribers see one shape. For example,
                                // {"package_goods":[g]} becomes {"type":1,"goods":[g]}.
                                if (rootObj["package_goods"] is JsonNode node)
                                {
                                    // Removal must come first: a JsonNode can belong to only one
                                    // parent, and assigning it under goods while it is still
                                    // attached throws.
                                    rootObj.Remove("package_goods");
                                    rootObj["type"] = 1;
                                    rootObj["goods"] = node;
                                }
                            }

                            //修改json数组里面的值，不改为int类型，只修改值
                            foreach (var item in rootNode["goods"].AsArray())
                            {
                                // Only the value of item_name is replaced, so every other field of
                                // each element is kept, and zh leaves the name as sent. A missing
                                // goods array or language-specific name throws into the catch.
                                if (AuthorizeManager.Instance.Lan == "ja")
                                {
                                    item["item_name"] = item["item_name_ja"].GetValue<string>();
                                }
                                if (AuthorizeManager.Instance.Lan == "en")
                                {
                                    item["item_name"] = item["item_name_en"].GetValue<string>();
                                }
                                // Character items outside the cn area switch to the item_img_jp
                                // image; the numeric item_type is compared through the enum's int
                                // value.
                                if (item["item_type"].GetValue<int>() == (int)GoodInfo.ItemType.Character && Config.AREA != "cn")
                                {
                                    item["item_img"] = item["item_img_jp"].GetValue<string>();
                                }
                            }


                            // Create a JsonElement from the mutated JsonNode
                            JsonElement newJsonElement = JsonDocument.Parse(rootNode.ToJsonString()).RootElement;

                            //把json对象放进一个list，再转成数组
                            List<JsonElement> jsonList = new List<JsonElement>()
                            {
                                newJsonElement
                            };

                            // The single rewritten object is wrapped in a one-element array, so
                            // subscribers receive ItemInfo as [{"type":1,"goods":[...]}] rather
                            // than as a bare object.
                            JsonArray jsonArray = new JsonArray();
                            foreach (var jsonElement in jsonList)
                            {
                                jsonArray.Add(JsonNode.Parse(jsonElement.GetRawText()));
                            }


                            // parse the combined array to jsonelement
                            JsonElement toParseJson = JsonDocument.Parse(jsonArray.ToJsonString()).RootElement;

                            // Assigned last, so a failure anywhere above leaves the original
                            // ItemInfo in place.
                            payCommand.Payload.ItemInfo = toParseJson;
                        }
                        catch (Exception ex)
                        {
                            // A conversion failure is logged and reported together with the raw
                            // message; the purchase events below still fire, using the unconverted
                            // ItemInfo.
                            PetDesktopApp.Helper.Log.LogUtil.LogError(ex, "转换pay_success的通知失败");
                            PetDesktopApp.Helper.Volc.data.VolcDataRequestManager.Instance.Post(PetDesktopApp.Helper.Volc.data.VolcEvents.TASK_NOTIFICATION_JSONPARSE_FAILURE,
                                new JObject()
                            {
                              {"json",message },
                              {"error",ex.ToString() }
                            });
                        }


                        IContainerProvider containerProvider = ContainerLocator.Container;
                        // The shop refresh receives only the package id.
                        containerProvider?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Publish(payCommand.Payload.PackageId);

                        IContainerProvider containerProvider2 = ContainerLocator.Container;
                        // ItemInfo is passed on as text: for a JsonElement object or array,
                        // ToString returns its raw JSON, and a null ItemInfo becomes an empty
                        // string. A null ContainsOutstationGoods is sent as false.
                        containerProvider2?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Publish(new PaySucceedInfo { ItemInfo = (payCommand.Payload.ItemInfo ?? string.Empty).ToString(), HaveOutstationGoods = payCommand.Payload.ContainsOutstationGoods.GetValueOrDefault() });
                        // Reported with item_type 1 and the item id, unlike the order type 1
                        // report.
                        VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                        {
                            {"item_type",1 },
                            {"item_id",payCommand.Payload.ItemId},
                            {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                            {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                            {"currency",payCommand.Payload.PayInfo.Currency},
                            {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                            {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                            {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                            {"platform",payCommand.Payload.PayInfo?.Platform},
                            {"order_no",payCommand.Payload.OutTradeNo },
                            {"order_type",payCommand.Payload.OrderType },
                            {"change_coins",payCommand.Payload.ChangeCoins },
                            {"package_id",payCommand.Payload.PackageId },
                            {"ActivityId",payCommand.Payload?.ActivityId??0 },
                        });
                    }
                }
                else if (payCommand.Payload.OrderType == 4)
                {
                    if (payCommand.Payload.PayInfo?.Platform == "windows")
                    {
                        // Order types 4 and 5 run the same sequence: refresh the activity page,
                        // announce the purchase, refresh the shop package, then report. The first
                        // step resolves the aggregator through Global.Container rather than
                        // ContainerLocator.
                        Global.Container.Resolve<IEventAggregator>().GetEvent<RefreshActivityPageEvent>().Publish();
                        IContainerProvider containerProvider = ContainerLocator.Container;
                        containerProvider?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Publish(new PaySucceedInfo { ItemInfo = (payCommand.Payload.ItemInfo ?? string.Empty).ToString(), HaveOutstationGoods = payCommand.Payload.ContainsOutstationGoods.GetValueOrDefault() });
                        IContainerProvider containerProvider2 = ContainerLocator.Container;
                        containerProvider2?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Publish(payCommand.Payload.PackageId);
                        VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                        {
                            {"item_type",1 },
                            {"item_id",payCommand.Payload.ItemId},
                            {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                            {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                            {"currency",payCommand.Payload.PayInfo.Currency},
                            {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                            {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                            {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                            {"platform",payCommand.Payload.PayInfo?.Platform},
                            {"order_no",payCommand.Payload.OutTradeNo },
                            {"order_type",payCommand.Payload.OrderType },
                            {"change_coins",payCommand.Payload.ChangeCoins },
                            {"package_id",payCommand.Payload.PackageId },
                            {"ActivityId",payCommand.Payload?.ActivityId??0 },
                        });
                    }
                }
                else if (payCommand.Payload.OrderType == 5)
                {
                    if (payCommand.Payload.PayInfo?.Platform == "windows")
                    {
                        // Same four steps, in the same order, as order type 4.
                        Global.Container.Resolve<IEventAggregator>().GetEvent<RefreshActivityPageEvent>().Publish();
                        IContainerProvider containerProvider = ContainerLocator.Container;
                        containerProvider?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Publish(new PaySucceedInfo { ItemInfo = (payCommand.Payload.ItemInfo ?? string.Empty).ToString(), HaveOutstationGoods = payCommand.Payload.ContainsOutstationGoods.GetValueOrDefault() });
                        IContainerProvider containerProvider2 = ContainerLocator.Container;
                        containerProvider2?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Publish(payCommand.Payload.PackageId);
                        VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                        {
                            {"item_type",1 },
                            {"item_id",payCommand.Payload.ItemId},
                            {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                            {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                            {"currency",payCommand.Payload.PayInfo.Currency},
                            {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                            {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                            {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                            {"platform",payCommand.Payload.PayInfo?.Platform},
                            {"order_no",payCommand.Payload.OutTradeNo },
                            {"order_type",payCommand.Payload.OrderType },
                            {"change_coins",payCommand.Payload.ChangeCoins },
                            {"package_id",payCommand.Payload.PackageId },
                            {"ActivityId",payCommand.Payload?.ActivityId??0 },
                        });
                    }
                }
                else if (payCommand.Payload.OrderType == 6)
                {
                    if (payCommand.Payload.PayInfo?.Platform == "windows")
                    {
                        // Order type 6 announces the membership purchase and requests a user info
                        // reload, instead of refreshing the shop package or the activity page.
                        Global.Container.Resolve<IEventAggregator>().GetEvent<MembershipPaySuccess>().Publish();
                        IContainerProvider containerProvider = ContainerLocator.Container;
                        containerProvider?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()?.Publish(new PaySucceedInfo { ItemInfo = (payCommand.Payload.ItemInfo ?? string.Empty).ToString(), HaveOutstationGoods = payCommand.Payload.ContainsOutstationGoods.GetValueOrDefault() });
                        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateUserInfo>().Publish();
                        VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                        {
                            {"item_type",1 },
                            {"item_id",payCommand.Payload.ItemId},
                            {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                            {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                            {"currency",payCommand.Payload.PayInfo.Currency},
                            {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                            {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                            {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                            {"platform",payCommand.Payload.PayInfo?.Platform},
                            {"order_no",payCommand.Payload.OutTradeNo },
                            {"order_type",payCommand.Payload.OrderType },
                            {"change_coins",payCommand.Payload.ChangeCoins },
                            {"package_id",payCommand.Payload.PackageId },
                            {"ActivityId",payCommand.Payload?.ActivityId??0 },
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Labels for the OrderType values 0 through 6, keyed by the numbers the payment handlers
        /// branch on.
        /// </summary>
        private static Dictionary<int, string> PayTypeMapping = new()
        {
            {0,"数据错误，进行排查" },
            {1,"逗钻" },
            {2,"站内信礼包" },
            {3,"通行证" },
            {4,"活动礼包" },
            {5,"商城礼包" },
            {6,"逗卡" },
        };

        private static void HandlePayPassportSuccess(string message, bool? isHistory)
        {
            var payCommand = JsonSerializer.Deserialize<PayCommand>(message);

            // Tracked before the passport check, as in the pay_success handler.
            ReportPaymentResult(payCommand);

            if (payCommand != null)
            {
                // PassPortId is tested through its string form, so an empty string skips both the
                // event and the report.
                if (!string.IsNullOrEmpty(payCommand.Payload.PassPortId.ToString()))
                {
                    //直接购买支付成功后，需要把PayInfo信息传给静默购买，用于充值成功之后就可以获得该码点
                    if (payCommand.Payload.PayInfo?.Platform == "windows")
                    {
                        // Only the passport event is published; no shop, activity or user info
                        // refresh runs for passports.
                        ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Publish();
                        // item_type 2 with item_id set to PassPortId; unlike the other payment
                        // reports, it carries no change_coins and no ActivityId.
                        VolcDataRequestManager.Instance.Post(VolcEvents.PAYMENT_RECHARGE_SUCCESS, new JObject()
                        {
                            {"item_type",2 },
                            {"item_id",payCommand.Payload.PassPortId},
                            {"pay_mode",payCommand.Payload.PayInfo.PayMode},
                            {"amount",Convert.ToDecimal(payCommand.Payload.PayInfo.Amount??"0")},
                            {"currency",payCommand.Payload.PayInfo.Currency},
                            {"pay_amount",Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount??"0")},
                            {"pay_currency",payCommand.Payload.PayInfo.PayCurrency},
                            {"pay_from",payCommand.Payload.PayInfo.PayFrom},
                            {"platform",payCommand.Payload.PayInfo?.Platform},
                            {"order_no",payCommand.Payload.OutTradeNo },
                            {"order_type",payCommand.Payload.OrderType },
                            {"package_id",payCommand.Payload.PackageId },
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Sends one PaymentResult event through DataReporter for both pay_success and
        /// pay_passport_success, before any order-specific handling.
        /// </summary>
        private static void ReportPaymentResult(PayCommand payCommand)
        {
            int itemId = 0;
            decimal amount = new decimal(0);
            decimal payamount = new decimal(0);

            // The three conversions share one try, so the first failure leaves that value and
            // every later one at 0. For example, ItemId "x1" with Amount "9.99" reports amount 0
            // and pay_amount 0 even though the amount itself is valid.
            try
            {
                itemId = Convert.ToInt32(payCommand.Payload.ItemId);
                amount = Convert.ToDecimal(payCommand.Payload.PayInfo.Amount ?? "0");
                payamount = Convert.ToDecimal(payCommand.Payload.PayInfo.PayAmount ?? "0");
            }
            catch (Exception)
            {
                // Logs the raw strings so that the value which failed to convert can be
                // identified; the event is still sent afterwards.
                LogUtil.LogError($"ReportPaymentResult Convert Error : itemId{payCommand.Payload.ItemId},Amount:{payCommand.Payload.PayInfo.Amount},PayAmount:{payCommand.Payload.PayInfo.PayAmount}");
            }

            // price carries Amount as received, while amount and pay_amount carry the parsed
            // decimals. For OrderType 3, item_id is PassPortId instead of the parsed ItemId.
            DataReporter.TrackEvent("PaymentResult", new Dictionary<string, object>()
            {
                {"item_type",payCommand.Payload.OrderType},
                {"from_page",payCommand.Payload.PayInfo.PayFrom},
                {"item_id",payCommand.Payload.OrderType == 3? payCommand.Payload.PassPortId:itemId},
                {"shop_id",payCommand.Payload.PackageId},
                {"order_id",payCommand.Payload.OutTradeNo},
                {"currency",payCommand.Payload.PayInfo.Currency},
                {"price",payCommand.Payload.PayInfo.Amount},
                {"amount",amount},
                {"pay_amount",payamount},
                {"payment_type",payCommand.Payload.PayInfo.PayMode},
            });

        }

        /// <summary>
        /// 修改角色的好感度和角色的码点
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isHistory"></param>
        /// <returns></returns>
        private static async Task HandleChangeAttributeValue(string message, bool? isHistory)
        {
            var ChangeelectricityOrintimacy = JsonSerializer.Deserialize<ChangeElectricityOrIntimacy>(message);

            // Pushes for any character other than the one currently shown are dropped before any
            // refresh, voice, report or motion.
            if (Global.CurrentCharaterId != Convert.ToInt32(ChangeelectricityOrintimacy.Payload.CharacterId))
            {
                return;
            }

            #region 此处是改变码点
            // A nonzero electricity change triggers a refresh from user info rather than adding
            // the delta to the stored value.
            if (ChangeelectricityOrintimacy != null && ChangeelectricityOrintimacy.Payload.ChangeElectricity != 0)
            {
                cancellationElectricity?.Cancel();
                cancellationElectricity?.Dispose();
                cancellationElectricity = new CancellationTokenSource();
                ctnElectricity = cancellationElectricity.Token;
                await Task.Run(async () =>
                {
                    var userInfo = await User.GetInfo();
                    if (userInfo == null || userInfo.ErrorCode != 0)
                    {
                        JObject json = new JObject();
                        json["ErrorCode"] = userInfo?.ErrorCode;
                        json["message"] = userInfo?.ErrorMessage;
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_ELECTRICITY_FAILED, json);
                        return;
                    }

                    // The voice depends on the stored value compared with the fetched one, so
                    // Global.Electricity may be assigned only after this chain. For example, 0→30
                    // plays wake_up, 90→100 power_full, 40→60 power_up and 60→40 nothing. With
                    // PropAudio set, none of these plays.
                    if (Global.Electricity <= 0 && userInfo.Data.Electricity > 0 && string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
                    {
                        VoiceManager.RandomPlayVoice("wake_up", false, -1, -1, -1);
                    }
                    else if (Global.Electricity < 100 && userInfo.Data.Electricity >= 100 && string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
                    {
                        VoiceManager.RandomPlayVoice("power_full", false, -1, -1, -1);
                    }
                    else if (Global.Electricity < userInfo.Data.Electricity && string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
                    {
                        VoiceManager.RandomPlayVoice("power_up", false, -1, -1, -1);
                    }
                    // The assignment happens only on a successful fetch; on failure the stored
                    // value is left unchanged.
                    Global.Electricity = userInfo.Data.Electricity;
                }, ctnElectricity);
            }
            #endregion

            #region 此处是改变亲密度
            //当改变亲密度后请求接口，获取对应的亲密度等级。
            if (ChangeelectricityOrintimacy != null && ChangeelectricityOrintimacy.Payload.ChangeIntimacy != 0)
            {
                // Replaces only the intimacy source, so a pending electricity refresh from the
                // same push is not cancelled.
                cancellationIntimacy?.Cancel();
                cancellationIntimacy?.Dispose();
                cancellationIntimacy = new CancellationTokenSource();
                ctnIntimacy = cancellationIntimacy.Token;
                await Task.Run(async () =>
                {
                    // Fetches the detail for the current character and figure; a null figure id is
                    // sent as 0.
                    HttpBaseResponse<CharacterDetailResponse> tmpCharacterDetail =
                    await CharacterRequest.GetCharacterInfoAsync(Global.CurrentCharaterId, Global.CurrentFigureId.GetValueOrDefault());

                    if (tmpCharacterDetail == null || tmpCharacterDetail.ErrorCode != 0)
                    {
                        var jbuilder = new JObject();
                        jbuilder["ErrorCode"] = tmpCharacterDetail?.ErrorCode;
                        jbuilder["message"] = tmpCharacterDetail?.ErrorMessage;
                        // On failure, neither the Live2D level nor the stored intimacy info
                        // changes.
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_INTIMACY_FAILED, jbuilder);
                        return;
                    }

                    //亲密度等级不一样才设置亲密度
                    if (Global.IntimavyInfo.IntimavyLevel != tmpCharacterDetail.Data.IntimacyLevel)
                    {
                        //修改当前角色亲密度
                        Live2DWebCmdManager.Instance.Push(new Live2DWebCmd()
                        {
                            MotionCmd = "UPDATE_INTIMACY_LEVEL",
                            Info = new Live2DWebCmd.ModelInfo()
                            {
                                IntimacyLevel = tmpCharacterDetail.Data.IntimacyLevel.GetValueOrDefault()
                            }
                        });
                    }
                    // Both comparisons still see the old stored level, which is replaced only by
                    // the Update call below. A level change plays lv_up; otherwise, a prop with a
                    // motion plays exp_up. Both require PropAudio to be empty.
                    if (Global.IntimavyInfo.IntimavyLevel != tmpCharacterDetail.Data.IntimacyLevel && string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
                    {
                        VoiceManager.RandomPlayVoice("lv_up", false, -1, -1, -1);

                    }
                    else if (ChangeelectricityOrintimacy.Payload.PropId > 0 && ChangeelectricityOrintimacy.Payload.MotionName != null && string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
                    {
                        VoiceManager.RandomPlayVoice("exp_up", false, -1, -1, -1);
                    }

                    // awareChangeValue carries the gained intimacy only for a positive change from
                    // a prop with HaveExtraIntimacy true; every other case passes 0. For example,
                    // +20 from a prop with extra intimacy passes 20, while +20 from chat passes 0.
                    int awareChangeValue = 0;
                    if (ChangeelectricityOrintimacy.Payload.ChangeIntimacy > 0 && ChangeelectricityOrintimacy.Payload.UseProp == 1)
                    {
                        if (ChangeelectricityOrintimacy.Payload.HaveExtraIntimacy.GetValueOrDefault())
                        {
                            awareChangeValue = ChangeelectricityOrintimacy.Payload.ChangeIntimacy;
                        }
                    }

                    // A missing level or value becomes 0, and a missing level maximum becomes 10.
                    // PushEvent is then called on whatever Update returns, with the amount worked
                    // out above.
                    Global.IntimavyInfo.Update(new IntimavyInfo(
                                tmpCharacterDetail.Data.IntimacyLevel.GetValueOrDefault(),
                                tmpCharacterDetail.Data.IntimacyValue.GetValueOrDefault(),
                                tmpCharacterDetail.Data.CurrentLevelIntimacyMax.GetValueOrDefault(10))
                            ).PushEvent(awareChangeValue);
                }, ctnIntimacy);
            }
            #endregion

            // Runs only after both awaited refreshes have finished. The prop's own audio needs a
            // motion name as well as the audio name, which is why the refresh voices above stay
            // silent whenever PropAudio is set.
            if (!string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.MotionName) && !string.IsNullOrEmpty(ChangeelectricityOrintimacy.Payload.PropAudio))
            {
                VoiceManager.RandomPlayVoice(ChangeelectricityOrintimacy.Payload.PropAudio, false, -1, -1, -1);
            }

            #region 刷新礼物列表（通过刷新仓库返回的数据结构不同）
            // A positive electricity change from a prop reports shopping, and any decrease reports
            // chat; other changes are not reported.
            if (ChangeelectricityOrintimacy.Payload.ChangeElectricity > 0 && ChangeelectricityOrintimacy.Payload.UseProp == 1)
            {
                //埋点码点发放成功事件上报
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_ELECTRICITY_SUCCEED, new JObject() { { "From", "shopping" } });
            }
            else if (ChangeelectricityOrintimacy.Payload.ChangeElectricity < 0)
            {
                //埋点码点发放成功事件上报 聊天消耗码点
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_ELECTRICITY_SUCCEED, new JObject() { { "From", "chat" } });
            }

            //埋点亲密度发放成功事件上报 购物获得亲密度
            if (ChangeelectricityOrintimacy.Payload.ChangeIntimacy > 0 && ChangeelectricityOrintimacy.Payload.UseProp == 1)
            {
                // A positive intimacy change from a prop is reported as shopping whatever
                // HaveExtraIntimacy holds.
                if (!ChangeelectricityOrintimacy.Payload.HaveExtraIntimacy.GetValueOrDefault())
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_INTIMACY_SUCCEED, new JObject() { { "From", "shopping" } });
                }
                else if (ChangeelectricityOrintimacy.Payload.HaveExtraIntimacy.GetValueOrDefault())
                {
                    //埋点亲密度发放成功事件上报 额外赠送亲密度发放成功
                    VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_INTIMACY_SUCCEED, new JObject() { { "From", "shopping" } });
                }
            }
            else if (ChangeelectricityOrintimacy.Payload.ChangeIntimacy > 0)
            {
                //埋点亲密度发放成功事件上报 聊天获得亲密度
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_INTIMACY_SUCCEED, new JObject() { { "From", "caht" } });
            }

            //改变动作
            if (ChangeelectricityOrintimacy.Payload.UseProp == 1 && ChangeelectricityOrintimacy.Payload.MotionName != null)
            {
                // Only prop-driven changes with a motion name trigger a motion, tagged with From
                // set to im.
                Live2DWebCmdManager.Instance.Push(new Live2DWebCmd() { MotionCmd = ChangeelectricityOrintimacy.Payload.MotionName ?? "", From = "im" });
            }
            // The prop's GIF list is published exactly as delivered in the payload, after the
            // motion command has been queued.
            if (ChangeelectricityOrintimacy.Payload.UseProp == 1 && ChangeelectricityOrintimacy.Payload.PropGIFS != null)
            {
                //需要让后端把这个动画属性与好感度和礼物列表接口都再返回，这里直接对这个对象挨个播放动画
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PlayGifEvent>()?.Publish(ChangeelectricityOrintimacy.Payload.PropGIFS);
            }
            #endregion

        }
    }
}
