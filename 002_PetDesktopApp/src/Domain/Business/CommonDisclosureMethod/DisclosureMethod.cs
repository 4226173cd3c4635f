/*
 * Bridges string keys and JSON results to the app's global state and its settings view model. It
 * switches the pet between interactive and background modes, and on the sydavik channel asks
 * whether to shut down. It also returns coin, energy and intimacy figures and the OEM user as
 * JSON. Settings go through _sysConfigMap: GetConfig reads every entry and SetConfig writes one.
 * The SetViewModel is resolved from the container on every call rather than cached. Hotkey and
 * language setters report failure as a faulted task or rethrown exception, which SetConfig turns
 * into a code -1 result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.CommonDisclosureMethod.Model;
using PetDesktopApp.Domain.Business.Sydavik;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Login;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using PetService.Http;
using PetService.Http.Setting;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp.Domain.Business.CommonDisclosureMethod
{
    /// <summary>
    /// 公共披露方法
    /// </summary>
    public class DisclosureMethod
    {
        /// <summary>
        /// Guards UnWakeUp against re-entry. It is set before the confirmation dialog is queued and
        /// cleared in finally as soon as the queuing call returns, not when the dialog closes.
        /// </summary>
        private bool _isUnWakeUpRunning = false; //防止快好点击右键导致执行错误
        /// <summary>
        /// Maps each external setting key to a getter that reads the current value and a setter
        /// that applies a new one. GetConfig walks every entry and SetConfig looks up a single one.
        /// Setters cast val directly, so a non-bool value for a switch key throws
        /// InvalidCastException. "volume" instead goes through Convert.ToInt32, so 50, 50L or "50"
        /// all become 50.
        /// </summary>
        public readonly Dictionary<string, (Func<SetViewModel, object> get, Func<SetViewModel, object, Task> set)> _sysConfigMap;

        public DisclosureMethod()
        {
            // Only the focusable and topmost setters marshal onto the UI dispatcher; the other
            // properties are assigned on the caller's thread. The hotkey and language setters
            // delegate to methods that can fail. character_language is read from Global.Language,
            // not from the view model.
            _sysConfigMap = new()
            {
                ["input_hotkey"] = (vm => vm.InputHotKeyDisplay, (vm, val) => SetHotKey("InputHotKey", (string)val)),
                ["touch_head_hotkey"] = (vm => vm.TouchHeadHotKeyDisplay, (vm, val) => SetHotKey("TouchHeadHotKey", (string) val)),
                ["stop_talk_hotkey"] = (vm => vm.StopTalkHotKeyDisplay, (vm, val) => SetHotKey("StopTalkHotKey", (string)val)),
                ["min_game_assistant_hotkey"] = (vm => vm.MinGameAssistantHotKeyDisplay, (vm, val) => SetHotKey("MinGameAssistantHotKey", (string)val)),
                ["focusable_switch"] = (vm => vm.IsFocusable, (vm, val) => {Application.Current.Dispatcher.Invoke(() => vm.IsFocusable = (bool)val);return Task.CompletedTask;}),
                ["game_assistant_switch"] = (vm => vm.IsOpenGameAssistant, (vm, val) => {vm.IsOpenGameAssistant = (bool)val;return Task.CompletedTask;}),
                ["screenshot_switch"] = (vm => vm.Screenshot, (vm, val) => {vm.Screenshot = (bool)val;return Task.CompletedTask;}),
                ["topmost_switch"] = (vm => vm.IsCharactorTopmost, (vm, val) => {Application.Current.Dispatcher.Invoke(() => vm.IsCharactorTopmost = (bool)val);return Task.CompletedTask;}),
                ["game_outside_active_dialog_switch"] = (vm => vm.ActiveConversationSwitch, (vm, val) => {vm.ActiveConversationSwitch = (bool)val;return Task.CompletedTask;}),
                ["game_inside_active_dialog_switch"] = (vm => vm.gameActiveDialogueswitch, (vm, val) => {vm.gameActiveDialogueswitch = (bool)val;return Task.CompletedTask;}),
                ["notification_display_message_details_switch"] = (vm => vm.IsShowNotificationDetail, (vm, val) => {vm.IsShowNotificationDetail = (bool)val;return Task.CompletedTask;}),
                ["play_active_dialog_voice_switch"] = (vm => vm.IsPlayNotificationSound, (vm, val) => {vm.IsPlayNotificationSound = (bool)val;return Task.CompletedTask;}),
                ["volume"] = (vm => vm.Volume, (vm, val) => {vm.Volume = Convert.ToInt32(val);return Task.CompletedTask;}),
                ["character_language"] = (vm => Global.Language, (vm, val) => SetCharacterLanguage((string)val))
            };
        }

        /// <summary>
        /// JSON envelope returned to callers: code 0 means success, and -1 means failure with the
        /// exception message in message.
        /// </summary>
        public class ReturnResult
        {
            [JsonProperty("code")]
            public int Code {  get; set; }
            [JsonProperty("message")] 
            public string Message { get; set; }
        }
        /// <summary>
        /// 唤醒
        /// </summary>
        /// <param name="model">唤醒/模式：silent/整体后面会是ai对话，interactive后台语音</param>
        public void WakeUp(string model)
        {
            // Only "interactive" changes state; any other value leaves RunModel as it was, so this
            // method never switches to background.
            if (model == "interactive")
            {
                //显示
                Global.RunModel = RunMode.Interactive;
            }
        }

        /// <summary>
        /// 取消唤醒
        /// </summary>
        public async void UnWakeUp(string from)
        {
            // Does nothing when already in background mode or when another call is in progress.
            if(Global.RunModel == RunMode.Background || _isUnWakeUpRunning)
            {
                return;
            }

            try
            {
                _isUnWakeUpRunning = true;
                // Only the sydavik channel shows the shutdown prompt; other channels return
                // without any effect.
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    // BeginInvoke queues the dialog on the UI thread without waiting. The
                    // surrounding try/catch therefore covers only the queuing, and the finally
                    // runs before the user answers.
                    _ = Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (PromptDialogWindow.PromptDialogWindowShow(
                                           PromptDialogWindow.NotifyType.Error,
                                           "是否关闭桌面宠物",
                                           "注意：桌宠关闭后游戏识别和语音对话等功能无法使用",
                                           MessageBoxButton.OKCancel,
                                           true,
                                           null,null, "TurnOffPopupShow"
                                           ) == MessageBoxResult.OK)
                        {
                            // Telemetry is posted before RunModel is changed, so is_wake still
                            // reports the mode as it was before the pet was minimized.
                            VolcDataRequestManager.Instance.Post(VolcEvents.XyCommon, new JObject
                            {
                                ["event_name"] = "unwakeup",
                                ["from"] = from??"",
                                ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                                ["is_xy_logged"] = Global.SydavikId > 0,
                                ["is_wake"] = Global.RunModel == RunMode.Interactive
                            });
                            //最小化
                            Global.RunModel = RunMode.Background;
                            // Stops any audio that is still playing once the pet has been sent to
                            // the background.
                            AudioManager.StopPlayingAudio();
                            // Exits only when the BlankSetFrame window is not reported open. If
                            // the container or module is null, the expression is null and != true
                            // holds, so the app exits.
                            if (Global.Container?.Resolve<ShellModule>()?.IsNonModalWndOpened(DialogType.BlankSetFrame) != true)
                            {
                                AppController.AppExit("迅游虚拟人右键取消唤醒");
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "UnWakeUp Error:");
            }
            finally
            {
                _isUnWakeUpRunning = false;
            }
        }

        /// <summary>
        /// 获取虚拟人后台运行模式
        /// </summary>
        /// <returns>background-仅后台唤醒语音，interactive-前台交互</returns>
        public string GetRunMode()
        {
            // Any mode other than Interactive maps to "background".
            string runMode = "background";
            if (Global.RunModel == RunMode.Interactive)
            {
                runMode = "interactive";
            }
            return runMode;
        }

        /// <summary>
        /// 获取全局信息
        /// </summary>
        public string GetGlobalInfo()
        {
            // The anonymous type's lowercase member names become the JSON keys, e.g.
            // {"gold":120,"energy":30,...}.
            var data = new
            {
                gold = Global.Coins,
                energy = Global.Electricity,
                wish = Global.Diamonds,
                level = Global.IntimavyInfo.IntimavyLevel,
                currentValue = Global.IntimavyInfo.IntimacyValue,
                reqValue = Global.IntimavyInfo.CurrentLevelIntimacyMax,
                petName = Global.CurrentCharaterName,
                avatarName = Global.CurrentCharaterAvatarPhoto
            };
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// 获取OEM用户信息
        /// </summary>
        public string GetOemUserInfo()
        {
            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                // Returns an empty string when no user info is loaded. Unlike the rest of this
                // class, it serializes with System.Text.Json rather than Newtonsoft.
                return SingletonBase<XYController>.Instance.SydavikUerInfo == null ? "" : System.Text.Json.JsonSerializer.Serialize(SingletonBase<XYController>.Instance.SydavikUerInfo);
            }
            return "";
        }

        /// <summary>
        /// 打开OEM登录
        /// </summary>
        public async void OpenOEMLogin()
        {
            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                // Only publishes NeedLoginEvent with a source label; opening the login UI is left
                // to whatever subscribes.
                Global.Container?.Resolve<IEventAggregator>()?.GetEvent<NeedLoginEvent>()?.Publish("迅游web页面点击");
            }
        }

        /// <summary>
        /// 获取底层配置
        /// </summary>
        public string GetConfig()
        {
            // Unlike SetConfig, a missing view model here throws to the caller instead of
            // producing a code -1 JSON result.
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();
            if (setVm == null)
            {
                throw new Exception("SetViewModel不存在");
            }

            var result = new Dictionary<string, object>();
            // Produces one JSON property per map key, e.g.
            // {"input_hotkey":"Ctrl+Q",...,"volume":50,"character_language":"zh"}.
            foreach (var kv in _sysConfigMap)
            {
                result[kv.Key] = kv.Value.get(setVm);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        public async Task<string> SetConfig(string key, object val)
        {
            // Starts as success and is overwritten only in the catch.
            var returnResult = new ReturnResult
            {
                Code = 0
            };

            try {
                var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();
                if (setVm == null)
                {
                    throw new Exception("SetViewModel不存在");
                }

                // An unknown key throws, so the caller gets {"code":-1,"message":"未找到配置项: key"}.
                if (_sysConfigMap.TryGetValue(key, out var pair))
                {
                    // Awaiting is what lets a faulted task from SetHotKey, or an exception
                    // rethrown by SetCharacterLanguage, land in the catch below.
                    await pair.set(setVm, val);
                }
                else
                {
                    throw new Exception("未找到配置项: " + key);
                }
                return JsonConvert.SerializeObject(returnResult);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "SetConfig Error");
                returnResult.Code = -1;
                returnResult.Message = ex.Message;
                return JsonConvert.SerializeObject(returnResult);
            }

        }

        /// <summary>
        /// 清除历史记录
        /// </summary>
        public async Task<string> ClearCache()
        {
            var returnResult = new ReturnResult
            {
                Code = 0
            };

            try
            {
                var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();
                if (setVm == null)
                {
                    throw new Exception("SetViewModel不存在");
                }

                // Failures are returned as code -1 without being logged, unlike SetConfig.
                await setVm.ClearCacheCmd.ExecuteAsync(null);
                return JsonConvert.SerializeObject(returnResult);
            }
            catch (Exception ex)
            {
                returnResult.Code = -1;
                returnResult.Message = ex.Message;
                return JsonConvert.SerializeObject(returnResult);
            }
            
        }

        private async Task SetCharacterLanguage(string val)
        {
            var returnResult = new ReturnResult()
            {
                Code = 0
            };
 
            try
            {
                var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();

                // 当没有语言信息时，进行获取
                if ((setVm.CharacterLanguages?.Count ?? 0) == 0)
                {
                    // Loads the language list on demand when it is null or empty; if the request
                    // returns no list, the check below fails.
                    var languageList = await LanguageRequest.LoadLanguageList();
                    if (languageList?.Data is { LanguageList: not null })
                    {
                        setVm.CharacterLanguages =
                            [.. languageList.Data.LanguageList];
                    }
                }

                // Throws when the list is still null or has no matching LanguageValue. Two entries
                // with the same value make SingleOrDefault throw InvalidOperationException, which
                // ends up in the same catch.
                if (setVm.CharacterLanguages?.SingleOrDefault(b => b.LanguageValue == val) is null)
                {
                    throw new Exception("不存在该类型的语言设置");
                }

                // The server is updated first, so Global.Language changes only after a zero
                // ErrorCode.
                var userLanguageResponse = await PetService.Http.Login.User.UpdateUserCharacterLanguage(val);

                if (userLanguageResponse.ErrorCode != 0)
                {
                    throw new Exception(userLanguageResponse.ErrorMessage);
                }

                Global.Language = val;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "SetCharacterLanguage Error");
                // Rethrows after logging so that SetConfig can report code -1 with the message.
                throw;
            }
        }

        /// <summary>
        /// Runs synchronously despite returning Task. Errors come back as a faulted task rather
        /// than being thrown, so they surface only when the caller awaits.
        /// </summary>
        private Task SetHotKey(string hotkeyType, string hotKeys)
        {
            try
            {
                var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();
                if (setVm == null)
                {
                    throw new Exception("SetViewModel不存在");
                }

                // 如果为空，则说明取消热键，转为"null"
                if (string.IsNullOrEmpty(hotKeys))
                {
                    // An empty value means clear the hotkey, expressed as the string "null" for
                    // ParseHotKey.
                    hotKeys = "null";
                }

                var (isSuccess, modifierKey, key) = setVm.ParseHotKey(hotKeys);

                HotKeyInfo hotKeySey;
                HotKeyInfo sysConfigHotKeySey;
                // hotkeyType selects both the view model's current hotkey and the one stored in
                // SysConfig, and both are passed to RegistHotkey. An unrecognized type throws
                // before anything is registered.
                switch (hotkeyType)
                {
                    case "InputHotKey":
                        hotKeySey = setVm.InputHotKeySet;
                        sysConfigHotKeySey = setVm.SysConfig.InputHotKeySet;
                        break;
                    case "StopTalkHotKey":
                        hotKeySey = setVm.StopTalkHotKeySet;
                        sysConfigHotKeySey = setVm.SysConfig.StopTalkHotKeySet;
                        break;
                    case "TouchHeadHotKey":
                        hotKeySey = setVm.TouchHeadHotKeySet;
                        sysConfigHotKeySey = setVm.SysConfig.TouchHeadHotKeySet;
                        break;
                    case "MinGameAssistantHotKey":
                        hotKeySey = setVm.MinGameAssistantHotKeySet;
                        sysConfigHotKeySey = setVm.SysConfig.MinGameAssistantHotKeySet;
                        break;
                    default:
                        throw new Exception("hotkeyType参数错误");

                }
                // Dispatcher.Invoke runs registration synchronously on the UI thread and rethrows
                // exceptions raised inside it onto this thread, so a failed registration reaches
                // the catch below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var (IsSuccess, ErrorMessage) = setVm.RegistHotkey(new HotKeyInfo(modifierKey, key), hotkeyType, hotKeySey, sysConfigHotKeySey);
                    if (IsSuccess == false)
                    {
                        throw new Exception(ErrorMessage);
                    }
                });

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "SetHotKey Error");
                // Returns a faulted task so the awaiting SetConfig sees the exception and reports
                // it.
                return Task.FromException(ex);
            }
        }

    }
}
