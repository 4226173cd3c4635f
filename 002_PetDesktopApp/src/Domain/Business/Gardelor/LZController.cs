/*
 * Bridges the desktop pet and the Gardelor host app's H5 page. The constructor subscribes to
 * event-aggregator events, and most of them become notifications that NotifyToGardelorH5 wraps as
 * {native_event, value} JSON and sends over IPC as a "brinoro_native_notify" request. Login events
 * drive HandleLeginzoneUserLogin, which reads the host's token through LZNativeCall, logs in to
 * the server and fills Global's tokens and OemUserStatus; the logout handler resets them. Run-mode
 * changes also restart AppLifecycleManager's exit countdown. An exit event first notifies the page
 * and then shuts down.
 */
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Business.UserProfileManage;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using PetService.Http.Login;
using Prism.Events;
using Prism.Ioc;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// Gardelor 模块业务控制器
    /// </summary>
    public class LZController : Helper.SingletonBase<LZController>
    {
        LZDataReporter lzDataReporter;
        /// <summary>
        /// Each subscription goes through a null-conditional aggregator, so if no container is
        /// configured, none of these handlers is registered.
        /// </summary>
        public LZController()
        {
            var aggregator = ContainerLocator.Container?.Resolve<IEventAggregator>();

            //接收来自webapi端的登录指令
            aggregator?.GetEvent<NeedLoginEvent>().Subscribe((from) => { PopupLeginzoneLogin(from); });
            //V2 逻辑调整
            aggregator?.GetEvent<GardelorLoginEvent>().Subscribe(async () => { await HandleLeginzoneUserLogin(); });
            //还是监听退出登录的事件
            aggregator?.GetEvent<GardelorLogoutEvent>().Subscribe(() => { HandleLeginzoneUserLogout(); });
            //桌宠运行模式变化
            aggregator?.GetEvent<AppRunModeChangedEvent>().Subscribe(OnAppRunModeChanged);
            //金币变化
            aggregator?.GetEvent<CoinChangedEvent>().Subscribe(() => { NotifyToGardelorH5("coin_change", Global.Coins); });
            //钻石变化
            aggregator?.GetEvent<DiamondChangedEvent>().Subscribe(() => { NotifyToGardelorH5("diamon_change", Global.Diamonds); });
            //电量变化
            aggregator?.GetEvent<ElectricityChangedEvent>().Subscribe(() => { NotifyToGardelorH5("electricity_change", Global.Electricity); });
            //亲密度变化
            aggregator?.GetEvent<IntimacyInfoChangedEvent>().Subscribe((extraValue) => { NotifyToGardelorH5("intimacy_info_change", Global.IntimavyInfo); });
            //当前桌宠图像
            aggregator?.GetEvent<CurrentCharaterAvatarPhotoChangedEvent>().Subscribe(() => { NotifyToGardelorH5("current_charater_avatar_change", Global.CurrentCharaterAvatarPhoto); });
            //当前桌宠名称
            aggregator?.GetEvent<CurrentCharaterNameChangedEvent>().Subscribe(() => { NotifyToGardelorH5("current_charater_name_change", Global.CurrentCharaterName); });
            //语音开关
            aggregator?.GetEvent<VoiceOpenSetChange>().Subscribe(arg =>
            {
                // Only setting events flagged IsOnlyNotifySetHasChanged are forwarded to the page;
                // other events of this type are ignored here.
                if (arg.IsOnlyNotifySetHasChanged)
                {
                    NotifyToGardelorH5("set_voice_switch_change", arg.Value);
                }
            });
            //信息流开关
            aggregator?.GetEvent<ScreenshotSetChange>().Subscribe(arg =>
            {
                if (arg.IsOnlyNotifySetHasChanged)
                {
                    NotifyToGardelorH5("set_screenshot_switch_change", arg.Value);
                }
            });

            aggregator?.GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory);

            //勋章/成就识别 刷新Archive
            aggregator?.GetEvent<ReciveMedalMsgEvent>()?.Subscribe(RefreshArchiveForMedal);
            //任务通知 刷新豆豆答题Component
            aggregator?.GetEvent<RefreshTaskList>().Subscribe(RefreshArchiveForTask);
            //苹果进度条
            aggregator?.GetEvent<ActivityPrograssEvent>().Subscribe(ActivityPrograss);
            //豆豆退出
            aggregator?.GetEvent<LZExitEvent>().Subscribe(LZExitCmd, ThreadOption.UIThread);
            //数据上报
            lzDataReporter = new LZDataReporter();
        }

        #region 用户状态管理

        #region 重构部分 军团登录逻辑调整

        /// <summary>
        /// Reads the host's current login status. It shows the login popup when there is no token,
        /// or the phone-binding popup when there is one. Each branch posts its own exposure event,
        /// and a common DataReporter event records which popup was shown.
        /// </summary>
        private void PopupLeginzoneLogin(string from)
        {
            GardeLorInfo info = LZNativeCall.GetLIDStatus();
            // Set before the reports below, so is_lz_logged reflects the status just read.
            Global.GardeLorUserId = info.GardeLorUserId;
            if (string.IsNullOrEmpty(info.GardeLorToken))
            {
                LZNativeCall.PopupGardelorLogin();
                VolcDataRequestManager.Instance.Post(VolcEvents.LzCommon, new JObject()
                {
                    ["event_name"] = "exposure_lz_login",
                    ["from"] = from,
                    ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                    ["is_lz_logged"] = !string.IsNullOrEmpty(Global.GardeLorUserId),
                    ["is_wake"] = Global.RunModel == RunMode.Interactive
                });
            }
            else
            {
                LZNativeCall.PopupGardeLorToBindPhone();
                VolcDataRequestManager.Instance.Post(VolcEvents.LzCommon, new JObject()
                {
                    ["event_name"] = "exposure_lz_phone_bind",
                    ["from"] = from,
                    ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                    ["is_lz_logged"] = !string.IsNullOrEmpty(Global.GardeLorUserId),
                    ["is_wake"] = Global.RunModel == RunMode.Interactive
                });
            }
            DataReporter.TrackEvent("LzExposureLzLogin", new Dictionary<string, object>()
            {
                ["from"] = from,
                ["is_wake"] = Global.RunModel == RunMode.Interactive,
                ["login_or_bind"] = string.IsNullOrEmpty(info.GardeLorToken) ? "登录弹窗" : "绑定手机号弹窗"
            }, null);
        }

        /// <summary>
        /// 处理军团用户登录
        /// </summary>
        public async Task<bool> HandleLeginzoneUserLogin()
        {
            //这里通过了接口调用的方式来获取当前用户的token信息
            GardeLorInfo info = LZNativeCall.GetLIDStatus();
            // The host user id is stored even when the token is empty, so it can be set while the
            // status is UnLogin.
            Global.GardeLorUserId = info.GardeLorUserId;
            // With no host token there is nothing to exchange with the server, so the method
            // returns false without a network call.
            if (string.IsNullOrEmpty(info.GardeLorToken))
            {
                LogUtil.LogInfo("the gardelor user is not logged in", true);
                InitGlobalDate();
                Global.OemUserStatus = OemUserStatus.UnLogin;
                return false;
            }
            // Exchanges the host login info for this app's access and refresh tokens.
            var loginRes = await LoginRequest.GardeLorLogin(info);
            // Both a null response and a non-zero ErrorCode count as failure. Error code 41105
            // moves the user to UnBindPhone and any other code to UnLogin. A null response is
            // reported with error_code -1 and an empty message.
            if (loginRes == null || loginRes.ErrorCode != 0)
            {
                //弹出绑定手机号码界面
                if (loginRes?.ErrorCode == 41105)
                {
                    Global.OemUserStatus = OemUserStatus.UnBindPhone;
                }
                else
                {
                    Global.OemUserStatus = OemUserStatus.UnLogin;
                }
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject()
                {
                    ["type"] = "gardelor",
                    ["error_msg"] = $"gardelor_login errorcode:{loginRes?.ErrorCode},{loginRes?.ErrorMessage}",
                });

                DataReporter.TrackEvent("ResultLogin", new Dictionary<string, object>()
                {
                    ["is_register"] = false,
                    ["login_method"] = "gardelor",
                    ["is_success"] = false,
                    ["error_code"] = loginRes?.ErrorCode??-1,
                    ["error_msg"] = loginRes?.ErrorMessage??"",
                }, null);
                LogUtil.LogError($"gardelor_login fail,errorcode:{loginRes?.ErrorCode},{loginRes?.ErrorMessage}");
                // InitGlobalDate runs on every failed or token-less path before false is returned.
                InitGlobalDate();
                return false;
            }


            //LZController中获取UserToken
            //GardelorUserId不为空并且GardelorUserToken不为空
            Global.Token = loginRes.Data.AccessToken ?? "";
            // Tokens and the Login status are set before the profile pull, so they stay set even
            // when the pull fails and the method returns false.
            Global.RefreshToken = loginRes.Data.RefreshToken ?? "";
            Global.OemUserStatus = OemUserStatus.Login;

            (bool isSuccess, string taskId) = await UserProfileManager.Instance.PullUserProfile();
            var isRegister = loginRes.Data.IsRegister;
            // Registration is reported whether or not the profile pull succeeded.
            if (isRegister)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_SUCCESS, new JObject(){
                {"from","legion-zone" }
                });
            }
            // LogInEvent is published only when the profile pull succeeds. On failure, the taskId
            // returned by the pull is logged and reported as the error message.
            if (isSuccess)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_SUCCESS, new JObject()
                {
                    ["type"] = "gardelor",
                    ["is_register"] = isRegister
                });
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<LogInEvent>().Publish();
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject()
                {
                    ["type"] = "gardelor",
                    ["error_msg"] = $"获取用户信息失败"
                });
                LogUtil.LogError("pull userprofile fail:" + taskId);
            }

            DataReporter.TrackEvent("ResultLogin", new Dictionary<string, object>()
            {
                ["is_register"] = isRegister,
                ["login_method"] = "gardelor",
                ["is_success"] = isSuccess,
                ["error_msg"] = isSuccess?"":taskId,
            }, null);
            return isSuccess;
        }
        #endregion
        #endregion

        #region 军团用户退出登录


        /// <summary>
        /// If an app token exists, the rest of logout is left to LogOutEvent subscribers; otherwise
        /// InitGlobalDate is called directly. In both cases the host user id and status are then
        /// cleared and the main window's legion status is refreshed.
        /// </summary>
        private void HandleLeginzoneUserLogout()
        {
            //退出登录
            LogUtil.LogInfo("the gardelor user is logout", true);
            if (!string.IsNullOrEmpty(Global.Token))
            {
                ContainerLocator.Container?.Resolve<IEventAggregator>().GetEvent<LogOutEvent>()?.Publish(null);
            }
            else
            {
                InitGlobalDate();
            }
            Global.GardeLorUserId = null;
            Global.OemUserStatus = OemUserStatus.UnLogin;
            ContainerLocator.Container?.Resolve<MainWindowViewModel>()?.InitLegionUserStatus();
        }
        #endregion

        #region gardelor 通知事件分发
        /// <summary>
        /// 处理Gardelor宿主app通知栏点击回调处理
        /// </summary>
        public void HandleGardelorNotificationClickCallback(string notifyData)
        {
            // Passes the host's click payload unchanged to GardelorNotificationCallbackEvent
            // subscribers.
            ContainerLocator.Container?.Resolve<IEventAggregator>().GetEvent<GardelorNotificationCallbackEvent>().Publish(notifyData);
        }
        #endregion

        #region 桌宠模式
        private void OnAppRunModeChanged(RunMode mode)
        {
            // The mode argument is not read. The value sent comes from Global.RunModel:
            // Interactive maps to "interactive" and any other mode to "background".
            NotifyToGardelorH5("brinoro_runmode_changed", Global.RunModel == RunMode.Interactive ? "interactive" : "background");
            // Every mode change restarts the ten-minute exit countdown, which AppLifecycleManager
            // skips while the pet is interactive or auto-run is on.
            AppLifecycleManager.UpdateAppLifecycle(10 * 60 * 1000);
        }
        #endregion

        #region 向Gardelor宿主app模块发送通知
        void RefreshCharacterStory()
        {
            JObject jObject = new JObject();
            jObject["native_event"] = "refresh_character_story";
            // The returned Task is not awaited; NotifyToGardelorH5 logs its own failures.
            Instance.NotifyToGardelorH5(jObject);
        }
        /// <summary>
        /// Medal events refresh the archive entry identified by the medal's TypeId.
        /// </summary>
        private void RefreshArchiveForMedal(MedalMsgInfo info)
        {
            JObject jObject = new JObject();
            jObject["native_event"] = "refresh_archive";
            jObject["value"] = new JObject()
            {
                ["type"] = "Medal",
                ["id"] = info.TypeId,
            };
            Instance.NotifyToGardelorH5(jObject);
        }
        private void RefreshArchiveForTask(NotifityTaskInfo info)
        {
            JObject jObject = new JObject();
            jObject["native_event"] = "refresh_archive";
            jObject["value"] = new JObject()
            {
                ["type"] = "Task",
                ["id"] = info.TaskId,
            };
            // A task event sends two messages in order: refresh_archive for the task, then
            // refresh_list with its type and id.
            Instance.NotifyToGardelorH5(jObject);

            JObject jObject2 = new JObject();
            jObject2["native_event"] = "refresh_list";
            jObject2["value"] = new JObject()
            {
                ["task_type"] = info.TaskType,
                ["task_id"] = info.TaskId,
            };
            Instance.NotifyToGardelorH5(jObject2);
        }


        private void ActivityPrograss(int activityId)
        {
            JObject jObject = new JObject();
            jObject["native_event"] = "refresh_activity_show";
            jObject["value"] = new JObject()
            {
                ["activityId"] = activityId,
            };
            Instance.NotifyToGardelorH5(jObject);
        }

        /// <summary>
        /// Being async void, this method cannot pass errors back to callers. Building the JSON
        /// (JToken.FromObject on val) and sending both happen inside the try, and failures are only
        /// logged.
        /// </summary>
        public async void NotifyToGardelorH5(string eventName, object val)
        {
            try
            {
                JObject jObject = new JObject
                {
                    { "native_event", eventName },
                    { "value",Newtonsoft.Json.Linq.JToken.FromObject(val)}
                };
                await NotifyToGardelorH5(jObject);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, $"向Gardelor h5发送事件通知失败");
            }
        }
        public async Task NotifyToGardelorH5(JObject eventMsg)
        {
            try
            {
                // A null message is dropped without sending anything.
                if (eventMsg == null)
                {
                    return;
                }
                // Messages built with a "command" or "cmd" key are renamed to "native_event", the
                // key the page receives. "command" takes precedence, and if both keys are present,
                // "cmd" stays in the message.
                if (eventMsg.ContainsKey("command"))
                {
                    eventMsg["native_event"] = eventMsg["command"];
                    eventMsg.Remove("command");
                }
                else if (eventMsg.ContainsKey("cmd"))
                {
                    eventMsg["native_event"] = eventMsg["cmd"];
                    eventMsg.Remove("cmd");
                }
                // The whole message is serialized to a string and placed in content, so the page
                // receives JSON nested inside the IPC request.
                IpcMessage msg = new IpcMessage()
                {
                    method = "brinoro_native_notify",
                    content = JsonConvert.SerializeObject(eventMsg)
                };
                // The send is awaited so its exceptions reach the catch below and are logged.
                await MessageWindow.SendRequestAsync(msg);


            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, $"向Gardelor h5发送事件通知失败");
            }
        }

        private void InitGlobalDate()
        {
        }

        private void LZExitCmd()
        {
            NotifyToGardelorH5("pc_multi_device_login_conflict", 1);
            // The conflict notice is sent without awaiting, and the one-second delay gives it time
            // to go out before exit. The continuation may run off the UI thread, so BeginInvoke
            // queues the exit on the dispatcher.
            Task.Delay(1000).ContinueWith(t =>
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    Helper.Login.AppController.AppExit("多设备登录同一账号被踢出");
                });
            });
        }
        #endregion
    }
}
