/*
 * Wraps the native LZ_BrinoRo_Plugin.dll behind static methods that send a method name and a JSON
 * string and read back a JSON reply. The static constructor runs before any member is used: it
 * prepares a lazily computed local HTML folder path and registers OnNotify as the plugin's
 * callback. Every outgoing call goes through CallPluginMethod, which fills a StringBuilder buffer,
 * retries once with a larger buffer, and throws on a negative result code. Most public methods
 * read the reply's "ret" field (1 means success) and catch failures themselves; they report to
 * VolcDataRequestManager, DataReporter and LogUtil and return a default instead of throwing.
 * OnNotify goes the other way, routing plugin notifications to Prism events, LZController or the
 * app watcher.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Prism.Ioc;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using PetService.Http.Login;

namespace PetDesktopApp.Domain.Business.Gardelor
{
    /// <summary>
    /// LZ原生调用
    /// </summary>
    internal class LZNativeCall
    {
        /// <summary>
        /// PopupGardeLorToBrinoRo casts the value to int and adds it as the source query parameter,
        /// so BrinoroEmail becomes source=3.
        /// </summary>
        public enum lzPageSource
        {
            LZMainWindow = 1, //联想桌面主页面直接启动
            BrinoroCharacter = 2, //逗逗换装列表入口，打开大卡片页面
            BrinoroEmail = 3, //点击逗逗邮件入口打开
            BrinoroNotificationPopup = 4  //逗逗消息弹窗点击会跳转
        }

        #region DLL导入
        /// <summary>
        /// Registers the callback the plugin uses for notifications; the static constructor calls
        /// it once, passing the delegate held in _notifyCallback.
        /// </summary>
        [DllImport("LZ_BrinoRo_Plugin.dll", CallingConvention = CallingConvention.Cdecl)]  // 使用默认的调用约定（C标准调用）
        public static extern int LZPluginInit(LZNotifyJsCallBack fLZNotifyCallBack);

        /// <summary>
        /// The plugin's only request entry point. Method name and JSON input are passed as UTF-16
        /// strings; the plugin writes its reply into retData and can write a required length back
        /// through retBufLen. It is used only through CallPluginMethod.
        /// </summary>
        [DllImport("LZ_BrinoRo_Plugin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern int LZPluginMethodCall(
        [MarshalAs(UnmanagedType.LPWStr)] string method,  // 方法名（宽字符串）
        [MarshalAs(UnmanagedType.LPWStr)] string inParam,  // 输入参数（宽字符串）
        StringBuilder retData,  // 返回数据（StringBuilder）
        ref int retBufLen);  // 返回数据缓冲区长度（引用类型）

        /// <summary>
        /// Takes the same delegate type as LZPluginInit, so it would be given the instance stored
        /// in _notifyCallback.
        /// </summary>
        [DllImport("LZ_BrinoRo_Plugin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LZPluginUnInit(LZNotifyJsCallBack fLZNotifyCallBack); // 定义返回类型和参数类型

        // 定义显式的回调委托（确保调用约定正确）
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int LZNotifyJsCallBack(
            [MarshalAs(UnmanagedType.LPWStr)] string notify_name,  // 通知名（宽字符串）
            [MarshalAs(UnmanagedType.LPWStr)] string notify_data);  // 通知数据（宽字符串）

        #endregion DLL导入

        #region 数据模型
        /// <summary>
        /// Holds the delegate passed to native code in a static field so the garbage collector
        /// cannot collect it while the plugin still holds its function pointer; a delegate that was
        /// collected would fail when the plugin calls it.
        /// </summary>
        private static LZNotifyJsCallBack _notifyCallback;
        /// <summary>
        /// Computed on first use by the popup methods, not during static construction.
        /// </summary>
        private static Lazy<string> _localhtmlPath;

        /// <summary>
        /// Sets the path factory before plugin initialisation. An exception from either step is
        /// only logged, so the class stays usable and later calls still reach the plugin through
        /// CallPluginMethod.
        /// </summary>
        static LZNativeCall()
        {
            try
            {
                _localhtmlPath = new Lazy<string>(()            => //对路径进行编码
                    {
                        // Trace: base directory C:\App\bin\ has parent C:\App, so the combined
                        // path is C:\App\localhtml, which becomes C:/App/localhtml. Escaping gives
                        // C%3A%2FApp%2Flocalhtml, and the replacements restore ':' and '/'.
                        // Characters such as a space stay escaped, e.g. %20.
                        return Uri.EscapeDataString(Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName,"localhtml").Replace("\\", "/")).Replace("%2F", "/").Replace("%5C", "\\").Replace("%3A", ":");
                    }
                );

                // 固定回调实例
                _notifyCallback = OnNotify;
                // Hands the pinned delegate to the plugin; from here the plugin can call OnNotify.
                LZPluginInit(_notifyCallback);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "LZNativeCall Ctor Error");
            }
        }
        #endregion 数据模型
        
        /// <summary>
        /// 通知js动作回调
        /// </summary>
        /// <param name="notifyName"></param>
        /// <param name="notifyData"></param>
        /// <returns></returns>
        static int OnNotify(string notifyName, string notifyData)
        {
            try
            {
                // Unknown notification names match no case and fall through to the final return 0.
                switch (notifyName)
                {
                    case "LID_Login":
                        // Each step is null-conditional, so the event is skipped without an error
                        // if the container or aggregator is missing.
                        Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<GardelorLoginEvent>()?.Publish();
                        // is_wake is true only when the app runs in Interactive mode.
                        DataReporter.TrackEvent("LzLoginResult",new()
                        {
                            ["is_success"]=true,
                            ["is_wake"]=Global.RunModel==RunMode.Interactive,
                            ["login_or_bind"]="登录弹窗",
                        });
                        // Both login flags are read from Global at the time the notification
                        // arrives, so they reflect whatever tokens are set by then.
                        VolcDataRequestManager.Instance.Post(VolcEvents.LzCommon, new JObject
                        {
                            ["event_name"] = "complete_lz_login",
                            ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                            ["is_lz_logged"] = !string.IsNullOrEmpty(Global.GardeLorUserId),
                            ["is_wake"] = Global.RunModel == RunMode.Interactive
                        });
                        break;
                    case "LID_Logout":
                        // Publishes the logout event with no payload, like the login case;
                        // notifyData is not used.
                        Prism.Ioc.ContainerLocator.Container?.Resolve<Prism.Events.IEventAggregator>()?.GetEvent<GardelorLogoutEvent>()?.Publish();
                        break;
                    case "Notify_val":
                        // Passes the raw notifyData string on unparsed; LZController interprets
                        // it.
                        SingletonBase<LZController>.Instance.HandleGardelorNotificationClickCallback(notifyData);
                        break;
                    case "Process_Notify":
                        // Process notifications are acted on only in Background mode; in other
                        // modes the method returns 0 and ignores the data.
                        if(Global.RunModel == RunMode.Background)
                        {
                            // Invalid JSON makes JObject.Parse throw. The outer catch then reports
                            // it, tagged with "OnNotify_Process_Notify" and the raw data.
                            var json = JObject.Parse(notifyData);
                            if (json != null)
                            {
                                var exePath = json["exePath"].ToString();
                                // A missing processId or processType key gives a null token, so
                                // ToString throws; a non-numeric value makes Convert.ToInt32
                                // throw. Both go to the outer catch.
                                var pid = Convert.ToInt32(json["processId"].ToString());
                                var name = json["processName"].ToString();
                                var processType = Convert.ToInt32(json["processType"].ToString());
                                Helper.AppWatcher.AppWatchHelper? watcher = null;
                                try
                                {
                                    // Any resolve exception is swallowed and leaves watcher null.
                                    // The 'as' cast also yields null when a different IAppWatch
                                    // implementation is registered. Either way OnProcessChange is
                                    // skipped.
                                    watcher = Prism.Ioc.ContainerLocator.Container?.Resolve<Helper.AppWatcher.IAppWatch>() as Helper.AppWatcher.AppWatchHelper;
                                }
                                catch (Exception)
                                {
                                }
                                watcher?.OnProcessChange(pid, name, processType);
                            }
                            return 0;
                        }
                        return 0;
                }
            }
            catch (Exception ex)
            {
                // The raw notifyData is sent with the exception text, so the failing payload can
                // be seen in both reporting channels.
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "OnNotify_" + notifyName,
                        ["detail"] = notifyData + "," + ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"]="OnNotify_" + notifyName,
                    ["detail"]= notifyData + "," + ex.ToString()
                });
                LogUtil.LogError(ex, "lz OnNotify failed:" + notifyName+", "+ notifyData);
            }
            // The plugin always receives 0, whether or not handling succeeded.
            return 0; // 默认返回值
        }

        /// <summary>
        /// 调用插件方法， 返回方法执行结果json串
        /// </summary>
        /// <param name="method"></param>
        /// <param name="param"></param>
        /// <param name="initialBufferSize"></param>
        /// <returns></returns>
        private static string CallPluginMethod(string method, string param, int initialBufferSize = 2048)
        {

            // Must be a variable because it is passed by ref: the plugin can overwrite it with the
            // size it needs.
            int bufLen = initialBufferSize; // 用ref传递初始缓冲区大小（必须声明为变量）
            var retData = new StringBuilder(bufLen); // 初始化缓冲区
            int result = LZPluginMethodCall(method, param, retData, ref bufLen); // 传入 ref bufLen
            // Retries only when the plugin returns -1 and has reported a larger size. Example:
            // starting at 2048, a reply of -1 with bufLen 5000 leads to a second call with a
            // 5000-capacity builder. A -1 without a larger size is not retried.
            if (result == -1 && bufLen > initialBufferSize) // 缓冲区不足，重试
            {
                retData = new StringBuilder(bufLen);
                result = LZPluginMethodCall(method, param, retData, ref bufLen);
            }
            // Non-negative codes count as success. A negative code becomes an exception, which
            // each calling method catches and reports.
            if (result >= 0)
            {
                return retData.ToString();
            }
            throw new Exception($"调用插件方法失败，错误码：{result}");
        }

        /// <summary>
        /// 启动联想
        /// </summary>
        /// <param name="mainUrl">主窗体地址，不同路径包括index.html#/brinoro/index?source=lzMainWindow</param>
        /// <param name="popupUrl">弹窗地址</param>
        /// <param name="target">弹窗页面的模式，如 _blank表示新窗口打开</param>
        /// <param name="width">弹窗宽度</param>
        /// <param name="height">弹窗高度</param>
        /// <returns></returns>
        private static bool LaunchGardeLor(string mainUrl, string popupUrl, string target, int? width = 1060, int height = 640)
        {
            try
            {
                // Null popupUrl and target are sent as empty strings. A null width is serialized
                // as JSON null.
                var paraJo = new Newtonsoft.Json.Linq.JObject
                {
                    ["mainurl"] = mainUrl,
                    ["url"] = popupUrl??"",
                    ["target"] = target??"",
                    ["width"] = width,
                    ["height"] = height
                };
                var ret = CallPluginMethod("Launch_LZ", paraJo.ToString(Newtonsoft.Json.Formatting.Indented));
                var jo = Newtonsoft.Json.Linq.JObject.Parse(ret);

                // A reply without "ret", or with any value other than 1, counts as failure. The
                // raw reply is thrown as the message, so it appears in the reported exception.
                var result = jo?["ret"]?.Value<int>() == 1;
                if (!result)
                {
                    throw new Exception(ret);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Launch failures are only reported and logged. Callers receive false, and the
                // void popup methods ignore it.
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "call_launch_lz",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "call_launch_lz",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call Launch_LZ failed");
                return false;
            }
        }

        /// <summary>
        /// 获取联想lid的登陆状态
        /// </summary>
        /// <returns></returns>
        public static GardeLorInfo GetLIDStatus()
        {
            // Returned unchanged when the call or deserialization fails, so callers get empty
            // token and user id rather than null.
            GardeLorInfo result = new GardeLorInfo
            {
                GardeLorToken = string.Empty,
                GardeLorUserId = string.Empty
            };
            try
            {
                var ret = CallPluginMethod("GetLIDStatus", "{}");
                // Maps the reply straight onto GardeLorInfo with System.Text.Json, unlike the
                // JObject parsing used by the other methods.
                result = System.Text.Json.JsonSerializer.Deserialize<GardeLorInfo>(ret);
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "get_lidstatus",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "get_lidstatus",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz GetLIDStatus failed");
            }
            return result;
        }

        /// <summary>
        /// 获取联想逗逗自动启动值
        /// true 开启 false关闭
        /// </summary>
        /// <returns></returns>
        public static bool GetBrinoroAutoRun()
        {
            try
            {
                var ret = CallPluginMethod("GetBrinoRoAutoRun", "{}");
                var jo = JObject.Parse(ret);
                // The "val" field is read only when "ret" is 1. Only val 1 gives true; a failed
                // call, a missing field or any other value gives false.
                if (jo != null && jo["ret"]?.Value<int>() == 1)
                {
                    return jo?["val"]?.Value<int>() == 1;
                }
                return false;
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "get_brinoro_autorun",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "get_brinoro_autorun",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz GetBrinoRoAutoRun failed");
                return false;
            }
        }

        /// <summary>
        /// 设置联想逗逗自动启动值
        /// </summary>
        /// <param name="val">true 开启 false关闭</param>
        /// <returns></returns>
        public static bool SetBrinoroAutoRun(bool val)
        {
            try
            {
                // The flag is encoded as a number, so true sends {"val":1} and false sends
                // {"val":0}.
                var ret= CallPluginMethod("SetBrinoRoAutoRun", "{\"val\":" + (val ? "1" : "0") + "}");

                var jo = JObject.Parse(ret);

                // As in LaunchGardeLor, a reply other than ret 1 is turned into an exception
                // carrying the raw reply, so it is reported and false is returned.
                var result = jo?["ret"]?.Value<int>() == 1;
                if (!result)
                {
                    throw new Exception(ret);
                }
                return result;

            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "set_brinoro_autorun",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "set_brinoro_autorun",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz SetBrinoRoAutoRun fail");
                return false;
            }
        }

        //打开登录弹窗
        public static bool PopupGardelorLogin()
        {
            try
            {
                // Only asks the plugin to open its login dialog; the LID_Login notification is
                // handled separately in OnNotify.
                var ret = CallPluginMethod("LIDLogin", "{}");

                var jo = JObject.Parse(ret);

                var result = jo?["ret"]?.Value<int>() == 1;

                if (!result)
                {
                    throw new Exception(ret);
                }
                return result;
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "call_lidlogin",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "call_lidlogin",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz LIDLogin fail");
                return false;
            }
        }

        /// <summary>
        /// 使用联想HTML5弹窗显示逗逗邮件对话框
        /// </summary>
        public static void PopupGardeLorToEmail(string? emailPara)
        {
            // The first access here triggers the lazy path computation from the static
            // constructor.
            string localHtml = _localhtmlPath.Value;
            if (!string.IsNullOrEmpty(emailPara))
            {
                // The leading '&' joins the extra parameters onto the existing openpop query, e.g.
                // "id=5" gives ...?openpop=notice&id=5.
                emailPara = "&"+emailPara;
            }
            LaunchGardeLor(Path.Combine(localHtml, "index.html#/brinoro/index?openpop=notice"+ emailPara), Path.Combine(localHtml, "plugins/brinoro/mail.html"), null);
        }

        public static void PopupGardeLorToBindPhone()
        {
            string localHtml = _localhtmlPath.Value;
            // Passes no popup URL, so the plugin receives an empty "url" and "target".
            LaunchGardeLor(Path.Combine(localHtml, "index.html#/brinoro/index?openpop=bindphone"), null, null);
        }


        /// <summary>
        /// 拉起联想弹窗到主页
        /// </summary>
        public static void PopupGardeLorToHome()
        {
            // An empty main URL and null popup values go to LaunchGardeLor, which sends them as
            // empty strings.
            LaunchGardeLor("", null, null);
        }

        /// <summary>
        /// 拉起联想弹窗到我的逗逗
        /// </summary>
        public static void PopupGardeLorToBrinoRo(string para ="",lzPageSource source = lzPageSource.BrinoroCharacter)
        {
            var localHtml = _localhtmlPath.Value;
            // Adds source with '&' or '?' depending on whether para already has a query. With para
            // "" and the default source, para becomes "?source=2"; with "/a?x=1" it becomes
            // "/a?x=1&source=2".
            if (para.Contains("?"))
            {
                para = $"{para}&source={(int)source}";
            }
            else
            {
                para = $"{para}?source={(int)source}";
            }
            // Encoding the whole inner URL keeps its '?', '&' and '=' from mixing with the outer
            // hash query; "?source=2" is sent as brinoroUrl=%3Fsource%3D2.
            LaunchGardeLor(Path.Combine(localHtml, "index.html#/brinoro/index?brinoroUrl=" + WebUtility.UrlEncode(para)), null, null);
        }

        public static bool ShowNotification(LZNotificationInfo notifyInfo)
        {
            try
            {
                // Uses the JsonPropertyName names of LZNotificationInfo; NotifyValue.Action is
                // left out when it is null.
                var paraJsonStr = System.Text.Json.JsonSerializer.Serialize(notifyInfo); 
                var ret = CallPluginMethod("Show_Popup_Toast", paraJsonStr);

                var jo = JObject.Parse(ret);

                // A missing "ret" field becomes 0, which maps to the unknown-error text and gives
                // false.
                int errorCode = jo?["ret"]?.Value<int>() ?? 0;

                // 错误码转描述（直接返回中文描述）
                string detail = errorCode switch
                {
                    1 => "成功",
                    241 => "消息通知开关没有打开",
                    242 => "LZ支持的游戏正在运行",
                    243 => "全屏软件前台使用",
                    244 => "托盘没有启动",
                    245 => "代码调用异常",
                    _ => $"未知错误: {errorCode}"
                };

                // 错误处理
                if (errorCode != 1)
                {
                    // Non-success codes are reported with the mapped description and the exact
                    // request JSON. No exception is thrown, so this path is separate from the
                    // catch below.
                    VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "show_popup_toast",
                        ["error_code"] = errorCode,
                        ["detail"] = detail,
                        ["para"] = paraJsonStr
                    });
                    DataReporter.TrackEvent("LzException",new()
                    {
                        ["type"] = "show_popup_toast",
                        ["error_code"] = errorCode,
                        ["detail"] = detail,
                        ["para"] = paraJsonStr
                    });
                    LogUtil.LogError($"call lz Show_Popup_Toast fail:error_code:{errorCode},detail:{detail},para:{paraJsonStr}");
                }

                return errorCode == 1;

            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "show_popup_toast",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "show_popup_toast",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz Show_Popup_Toast fail");
                return false;
            }
        }

        public static string GetLzDeviceID()
        {
            try
            {
                var ret = CallPluginMethod("GetDeviceID","");
                var jo = JObject.Parse(ret);
                // Returns the reply's "DeviceID" field, or an empty string when the field is
                // absent; a failed call also returns an empty string.
                return jo?["DeviceID"]?.Value<string>() ?? string.Empty;
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "get_device",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "get_device",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz GetDeviceID failed");
                return "";
            }
        }

        /// <summary>
        /// 向联想埋点传入参数
        /// Category、Action、Label 为预定义字段，
        /// 预定义字段包括：Category、Action、Label、lenovoid，非预定义字段需要以LUDP_username开头
        /// </summary>
        /// <param name="category">事件分类</param>
        /// <param name="action">事件动作</param>
        /// <param name="label">事件描述</param>
        /// <param name="append">补充参数</param>
        /// <returns></returns>
        public static bool DataReport(string category, string action, string label, Dictionary<string, object> append = null)
        {
            try
            {
                // 创建Category/Action/Label/lenovoid字段字典并赋值
                var dicJo = new Dictionary<string, string>();
                // Dictionary.Add rejects duplicate keys. An append entry named Category, Action,
                // Label or lenovoid therefore throws ArgumentException, which is caught below, and
                // the method returns false.
                dicJo.Add("Category", category);
                dicJo.Add("Action", action);
                dicJo.Add("Label", label);
                // A null user id is sent as an empty string, so the key is always present.
                dicJo.Add("lenovoid", Global.GardeLorUserId??"");

                // 添加可扩展字段
                var opt = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                    WriteIndented = false
                };
                if (append != null && append.Count > 0)
                {
                    foreach (var item in append)
                    {
                        // Each extra value is first serialized to JSON text, then stored as a
                        // string. For example, "abc" becomes "\"abc\"" and the number 5 becomes
                        // "5", and the outer serialization escapes these again as string values.
                        dicJo.Add(item.Key, System.Text.Json.JsonSerializer.Serialize(item.Value, opt));
                    }
                }
                else
                {
                    // With no extra fields the payload contains an entry with an empty key and an
                    // empty value, i.e. "":"".
                    dicJo.Add("", "");//Newtonsoft.Json无法解析空字段
                }

                var json = System.Text.Json.JsonSerializer.Serialize(dicJo, opt);
                var ret = CallPluginMethod("LUDPDataReport", json);
                var jo = JObject.Parse(ret);

                // True only when the plugin replies with ret 1; any other reply returns false
                // without being reported.
                return jo?["ret"]?.Value<int>() == 1;
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LzException,
                    new JObject
                    {
                        ["type"] = "data_report",
                        ["detail"] = ex.ToString()
                    });
                DataReporter.TrackEvent("LzException",new()
                {
                    ["type"] = "data_report",
                    ["detail"] = ex.ToString()
                });
                LogUtil.LogError(ex, "call lz LUDPDataReport failed");
                return false;
            }
        }
    }
}
