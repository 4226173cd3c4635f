/*
 * Answers IPC requests from the embedded web page by turning a method name and a JSON array of
 * arguments into a reflection call, and wrapping the outcome in a JSON reply with code, message
 * and data. The method is looked up first among this class's public static methods, then among
 * public methods of a shared WebViewInterop instance. The static methods switch the run mode,
 * refresh the keep-alive timer, report global and settings info, clear the cache, open links and
 * return to the home page. Settings reads and writes share one key table of getter and setter
 * pairs over the SetViewModel resolved from the container, with hotkey and language writes going
 * through private helpers that validate first. Requests run on a thread-pool thread, so steps that
 * touch UI state go through the application dispatcher.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control.gardelor.LZViews;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetService.Http.Login;
using PetService.Http.Setting;
using Prism.Events;
using Prism.Ioc;
using Sentry;
using Sentry.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// Any public static method added here becomes callable by name over IPC. Because the method
    /// cache is keyed by name through ToDictionary, adding an overload with an existing name throws
    /// while the type initializes.
    /// </summary>
    class LZRequestHandler
    {
        // 缓存LZRequestHandler的所有公共静态方法
        private static readonly Dictionary<string, MethodInfo> _cachedMethods = typeof(LZRequestHandler)
            .GetMethods(BindingFlags.Static | BindingFlags.Public)
            .Where(m => m.Name != "HandleRequest" &&  m.Name != "LZRequestHandler")
            .ToDictionary(m => m.Name, m => m);

        /// <summary>
        /// Fallback target for method names that are not public static methods of this class; it is
        /// created once and shared by all requests.
        /// </summary>
        private static WebViewInterop webViewInterop = new WebViewInterop(new CharacterDetailViewModel());

        // 系统配置映射字典
        private static readonly Dictionary<string, (Func<SetViewModel, object> Getter, Func<SetViewModel, object, Task> Setter)> _sysConfigMap =
        new Dictionary<string, (Func<SetViewModel, object>, Func<SetViewModel, object, Task>)>
        {
            // Each key is a settings name seen by the web side. GetConfig reads every getter into
            // one dictionary, while SetConfig runs only the setter whose key matches. The hotkey
            // entries read a display string and write through SetHotKey, passing the internal
            // hotkey type name.
            ["input_hotkey"] = (
                vm => vm.InputHotKeyDisplay,
                (vm, val) => SetHotKey("InputHotKey",
                    (string)val)
            ),
            ["touch_head_hotkey"] = (
                vm => vm.TouchHeadHotKeyDisplay,
                (vm, val) => SetHotKey("TouchHeadHotKey",
                    (string)val)
            ),
            ["stop_talk_hotkey"] = (
                vm => vm.StopTalkHotKeyDisplay,
                (vm, val) => SetHotKey("StopTalkHotKey",
                    (string)val)
            ),
            ["min_game_assistant_hotkey"] = (
                vm => vm.MinGameAssistantHotKeyDisplay,
                (vm, val) => SetHotKey("MinGameAssistantHotKey",
                    (string)val)
            ),
            ["focusable_switch"] = (
                vm => vm.IsFocusable,
                (vm, val) =>
                {
                    // The property is assigned on the UI thread because setters run on the
                    // thread-pool thread started by HandleRequest.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => vm.IsFocusable = (bool)val);
                    return Task.CompletedTask;
                }
            ),
            ["game_assistant_switch"] = (
                vm => vm.IsOpenGameAssistant,
                (vm, val) =>
                {
                    vm.IsOpenGameAssistant = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["screenshot_switch"] = (
                vm => vm.Screenshot,
                (vm, val) =>
                {
                    vm.Screenshot = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["topmost_switch"] = (
                vm => vm.IsCharactorTopmost,
                (vm, val) =>
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => vm.IsCharactorTopmost = (bool)val);
                    return Task.CompletedTask;
                }
            ),
            ["game_outside_active_dialog_switch"] = (
                vm => vm.ActiveConversationSwitch,
                (vm, val) =>
                {
                    vm.ActiveConversationSwitch = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["game_inside_active_dialog_switch"] = (
                vm => vm.gameActiveDialogueswitch,
                (vm, val) =>
                {
                    vm.gameActiveDialogueswitch = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["notification_display_message_details_switch"] = (
                vm => vm.IsShowNotificationDetail,
                (vm, val) =>
                {
                    vm.IsShowNotificationDetail = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["play_active_dialog_voice_switch"] = (
                vm => vm.IsPlayNotificationSound,
                (vm, val) =>
                {
                    vm.IsPlayNotificationSound = (bool)val;
                    return Task.CompletedTask;
                }
            ),
            ["volume"] = (
                vm => vm.Volume,
                (vm, val) =>
                {
                    // JSON integers arrive as Int64 when converted to object, so an unboxing cast
                    // to int would fail; Convert.ToInt32 turns a boxed long 80 into 80.
                    vm.Volume = Convert.ToInt32(val);
                    return Task.CompletedTask;
                }
            ),
            ["character_language"] = (
                vm => Global.Language,
                (vm, val) =>
                {
                    // The getter reads Global.Language, not the view model, and the setter returns
                    // the helper's Task so a failed server update reaches SetConfig's await.
                    return SetCharacterLanguage((string)val);
                }
            )
        };

        /// <summary>
        /// The reply copies msgid and method from the request so the caller can match it. The
        /// content is {code:0, message:"success", data} on success, or {code:-1, message,
        /// data:null} when any step throws.
        /// </summary>
        internal static async Task<IpcMessage> HandleRequest(IpcMessage ipcMsg)
        {
            return await Task.Run(async () =>
            {
                var responseMsg = new IpcMessage
                {
                    msgid = ipcMsg.msgid,
                    method = ipcMsg.method
                };

                try
                {
                    // Names in this class win over same-named methods on webViewInterop.
                    if (!_cachedMethods.TryGetValue(ipcMsg.method, out var methodInfo))
                    {
                        methodInfo = webViewInterop.GetType().GetMethod(ipcMsg.method);
                    }
                    if (methodInfo == null)
                    {
                        throw new Exception($"Method {ipcMsg.method} not found");
                    }

                    // 预分配参数数组，并利用类型转换提高效率
                    object[] args = null;
                    var parameters = methodInfo.GetParameters();
                    // When content is empty, or the method has no parameters, args stays null. For
                    // a method that does take parameters, Invoke then throws, and the caller gets
                    // a code -1 reply.
                    if (!string.IsNullOrEmpty(ipcMsg.content) && parameters.Length > 0)
                    {
                        var jArray = JsonConvert.DeserializeObject<JArray>(ipcMsg.content);
                        args = new object[parameters.Length];
                        // Only min(parameter count, array length) slots are filled. With three
                        // parameters and ["a"], slot 0 gets "a" and slots 1 and 2 stay null. Extra
                        // array elements are ignored.
                        for (int i = 0; i < parameters.Length && i < (jArray?.Count ?? 0); i++)
                        {
                            var param = parameters[i];
                            var value = jArray[i];
                            // Each JSON element is converted to the declared parameter type. A
                            // parameter typed object receives the raw value, such as bool, long or
                            // string.
                            args[i] = value.ToObject(param.ParameterType);
                        }
                    }

                    // For static methods the webViewInterop target is ignored. Exceptions thrown
                    // inside the invoked method come wrapped in TargetInvocationException, which
                    // the catch unwraps.
                    var invokeResult = methodInfo.Invoke(webViewInterop, args);

                    // 处理返回值 (Task / Task<T>)
                    if (invokeResult is Task task)
                    {
                        // Awaiting rethrows a faulted task's original exception, so async failures
                        // also end in the catch block.
                        await task;
                        // The Task.CompletedTask check comes first because
                        // GetGenericTypeDefinition throws on the non-generic Task type. Only a
                        // Task<T> has its Result read, through dynamic, as the reply data; other
                        // tasks give null data.
                        if (task != Task.CompletedTask &&
                            task.GetType().GetGenericTypeDefinition() == typeof(Task<>))
                        {
                            invokeResult = ((dynamic)task).Result;
                        }
                        else
                        {
                            invokeResult = null;
                        }
                    }

                    var result = new
                    {
                        code = 0,
                        message = "success",
                        data = invokeResult
                    };

                    responseMsg.content = JsonConvert.SerializeObject(result);
                }
                catch (Exception ex)
                {
                    var result = new
                    {
                        code = -1,
                        message = ex.InnerException?.Message ?? ex.Message,
                        data = (object)null
                    };
                    responseMsg.content = JsonConvert.SerializeObject(result);
                }

                return responseMsg;
            });
        }

        #region 退出按钮

        /// <summary>
        /// As an async void method, Invoke returns null. The success reply is therefore sent before
        /// the one-second delay and the login event publish run, and errors after the first await
        /// never reach HandleRequest.
        /// </summary>
        public static async void BindPhoneDoneCallBack()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.LzCommon, new JObject
            {
                ["event_name"] = "complete_lz_phone_bing",
                ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                ["is_lz_logged"] = string.IsNullOrEmpty(Global.GardeLorUserId),
                ["is_wake"] = Global.RunModel == RunMode.Interactive
            });

            DataReporter.TrackEvent("LzLoginResult", new Dictionary<string, object>
            {
                ["is_success"] = true,
                ["is_wake"] = Global.RunModel == RunMode.Interactive,
                ["login_or_bind"] = "绑定手机号弹窗"
            });

            // 绑定成功后等待1秒
            await Task.Delay(1000);

            //发布绑定手机号码成功事件
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<GardelorLoginEvent>()?.Publish();

        }
        /// <summary>
        /// Only "interactive" changes the mode. Any other value leaves it unchanged; switching to
        /// background is done by UnWakeUp.
        /// </summary>
        public static void WakeUp(string model)
        {
            if (model == "interactive")
            {
                // 如果是交互模式，则将全局运行模式切换为交互模式
                Global.RunModel = RunMode.Interactive;
            }
        }

        private static bool _isUnWakeUpRunning = false;
        /// <summary>
        /// 退出模式
        /// </summary>
        public static async Task UnWakeUp(string from)
        {
            // Already in background mode, there is nothing to turn off, so no dialog is shown.
            if (Global.RunModel == RunMode.Background)
            {
                return;
            }

            // The flag stops a second request from opening another confirmation dialog while one
            // is open. The finally block clears it on every exit, including Cancel and errors.
            if (_isUnWakeUpRunning)
            {
                return;
            }

            try
            {
                _isUnWakeUpRunning = true;

                var dialogResult = GardeLorDialogMessageBox.Show("提示", "是否关闭桌面宠物", "注意：桌宠关闭后游戏识别和语音对话等功能无法使用",
                    MessageBoxButton.OKCancel, 400.0, true, null, null, "TurnOffPopupShow", false);

                // The dialog result is published whatever the user chose, before the OK check.
                ContainerLocator.Container.Resolve<IEventAggregator>()
                    ?.GetEvent<LZDialogMessageResultEvent>()?.Publish(dialogResult);

                // Only OK continues. On Cancel, auto-run, run mode and audio are left untouched
                // and nothing is reported.
                if (dialogResult != MessageBoxResult.OK) return;

                {
                    //关闭桌宠开机自启动
                    LZNativeCall.SetBrinoroAutoRun(false);

                    // Auto-run is disabled first, then the mode is set to Background so GetRunMode
                    // and the early return above see the new state before audio stops and events
                    // are sent.
                    Global.RunModel = RunMode.Background;

                    AudioManager.StopPlayingAudio();

                    VolcDataRequestManager.Instance.Post(VolcEvents.LzCommon, new JObject
                    {
                        ["event_name"] = "disable_wakeup",
                        ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                        ["is_lz_logged"] = string.IsNullOrEmpty(Global.GardeLorUserId),
                        ["is_wake"] = false
                    });

                    DataReporter.TrackEvent("LzCancelWakeResult", new Dictionary<string, object>
                    {
                        ["from"] = from ?? "关闭TA",
                        ["character_id"] = Global.CurrentCharaterId,
                        ["character_name"] = Global.CurrentCharaterName,
                        ["figure_id"] = Global.CurrentFigureId ?? -1,
                        ["figure_name"] = Global.CurrentFigureName ?? "",
                        ["is_login"] = string.IsNullOrEmpty(Global.Token)
                    });

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the awaiting IPC call still gets a
                // success reply.
                LogUtil.LogError(ex, "UnWakeUp Error:");
            }
            finally
            {
                _isUnWakeUpRunning = false;
            }

        }
        #endregion 退出按钮

        public static void KeepAlive(int delaySecond)
        {
            // The request gives seconds, but the lifecycle manager takes milliseconds: 30 becomes
            // 30000.
            AppLifecycleManager.UpdateAppLifecycle(delaySecond * 1000);
        }

        public static string GetRunMode()
        {
            // Every mode other than Interactive is reported as "background".
            return Global.RunModel == RunMode.Interactive ? "interactive" : "background";
        }

        /// <summary>
        /// 提供设置界面全局信息
        /// </summary>

        public static object GetGlobalInfo()
        {
            // The anonymous type's property names become the JSON keys as written, including the
            // IntimavyLevel spelling.
            return new
            {
                Coins = Global.Coins,
                Electricity = Global.Electricity,
                Diamonds = Global.Diamonds,
                IntimavyLevel = Global.IntimavyInfo.IntimavyLevel,
                IntimacyValue = Global.IntimavyInfo.IntimacyValue,
                CurrentLevelIntimacyMax = Global.IntimavyInfo.CurrentLevelIntimacyMax,
                CurrentCharaterName = Global.CurrentCharaterName,
                CurrentCharaterAvatarPhoto = Global.CurrentCharaterAvatarPhoto
            };
        }

        public static object GetConfig()
        {
            // The view model is resolved for each call, so every getter reads current values.
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>() ?? throw new Exception("SetViewModel不存在");
            var config = new Dictionary<string, object>();

            foreach (var entry in _sysConfigMap)
            {
                config[entry.Key] = entry.Value.Getter(setVm);
            }

            return config;
        }

        public static async Task SetConfig(string key, object val)
        {
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>() ??
                        throw new Exception("SetViewModel不存在");
            if (!_sysConfigMap.TryGetValue(key, out var handler))
            {
                // An unknown key fails before any setter runs, so no setting is changed.
                throw new Exception("未找到配置项: " + key);
            }

            // Cast and conversion errors inside the setter surface here and become a code -1
            // reply.
            await handler.Setter(setVm, val);
        }
        public static async Task ClearCache()
        {
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>() ?? throw new Exception("SetViewModel不存在");
            // Runs the view model's own clear-cache command and waits for it to finish before
            // replying.
            await setVm.ClearCacheCmd.ExecuteAsync(null);
        }

        public static void GardeLorOpenLink(string link)
        {
            HyperlinkHelper.OpenLink(link);
            // Keyboard state is read through the dispatcher because this method runs on a
            // thread-pool thread. Holding F7 or F8 together with F9 or F10 while the link opens
            // shows all dev tools.
            App.Current.Dispatcher.Invoke(() =>
            {
                //快捷键 (F7或F8) + (F9或F10)
                if ((Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F8)) && (Keyboard.IsKeyDown(Key.F9) || Keyboard.IsKeyDown(Key.F10)))
                {
                    Helper.WebViewHelper.WebviewHelperBase.ShowAllDevTools();
                }
            });
        }
        #region 一键回首页
        ///回至首页
        public static void PopupGardeLorToHome()
        {
            LZNativeCall.PopupGardeLorToHome();
        }
        #endregion

        /// <summary>
        /// 设置语言设置
        /// </summary>
        private static async Task SetCharacterLanguage(string val)
        {
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>();

            // The language list is loaded from the server only when it is missing or empty. If the
            // load returns no data, the list keeps its previous value.
            if ((setVm.CharacterLanguages?.Count ?? 0) == 0)
            {
                var r = await LanguageRequest.LoadLanguageList();
                if (r != null && r.Data != null && r.Data.LanguageList != null)
                {
                    setVm.CharacterLanguages = new System.Collections.ObjectModel.ObservableCollection<PetService.Http.Setting.CharacterLanguage>(r.Data.LanguageList);
                }
            }
            // SingleOrDefault also throws if two entries share the same LanguageValue.
            if (setVm.CharacterLanguages.SingleOrDefault(b => b.LanguageValue == val) == null)
            {
                throw new Exception("不存在该类型的语言设置");
            }

            // The server is updated before Global.Language, so a failed update leaves the local
            // language unchanged.
            var setLanguageResult = await User.UpdateUserCharacterLanguage(val);
            if (setLanguageResult.ErrorCode != 0)
            {
                throw new Exception(setLanguageResult.ErrorMessage);
            }

            PetDesktopApp.Domain.Model.Global.Language = val;
        }

        /// <summary>
        /// 设置快捷键
        /// </summary>
        /// <param name="hotKeys"></param>
        private static Task SetHotKey(string hotkeyType, string hotKeys)
        {
            var setVm = ContainerLocator.Container?.Resolve<SetViewModel>() ?? throw new Exception("SetViewModel不存在");
            if (string.IsNullOrEmpty(hotkeyType))
            {
                hotKeys = "null";
            }
            // Parsing happens before the type is checked, so an unknown hotkeyType still throws in
            // the switch below.
            var (isSuccess, modifierKey, key) = setVm.ParseHotKey(hotKeys);

            HotKeyInfo hotKeySey;
            HotKeyInfo sysConfigHotKeySey;
            // Each type selects two HotKeyInfo objects: the view model's current binding and the
            // one stored in SysConfig. Both are passed to RegistHotkey together.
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
            // Registration runs on the UI thread, and a failure thrown inside the delegate comes
            // back out through Dispatcher.Invoke to the caller.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var (registisSuccess, errorMsg) = setVm.RegistHotkey(new HotKeyInfo(modifierKey, key), hotkeyType, hotKeySey, sysConfigHotKeySey);

                if (registisSuccess == false)
                {
                    throw new Exception(errorMsg);
                }
            });
            // All work is finished synchronously by this point, so an already completed task is
            // returned.
            return Task.CompletedTask;
        }

    }

    /// <summary>
    /// Pairs an IpcErrorCode with a message. ErrorMessage holds the same text passed to the base
    /// Exception message.
    /// </summary>
    public class IpcException : Exception
    {
        public IpcErrorCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public IpcException(IpcErrorCode errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    }
}
