/*
 * Dispatches IPC requests by method name to handler methods and wraps every outcome in a JSON
 * envelope. The static constructor caches this class's public static methods by name. Any name not
 * found there is looked up on the type of the shared WebViewInterop instance. HandleRequest turns
 * the message's JSON content into the target's arguments, invokes the target by reflection, awaits
 * it if it returns a Task, and serializes errorCode, errorMessage and content into a reply that
 * keeps the request's msgid and method. The static handlers pass login and logout to XYController
 * and open client pages on the UI dispatcher.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Business.Gardelor;
using PetDesktopApp.Domain.Business.UserProfileManage;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetDesktopApp.Views.Set;
using PetService.Http.Login;
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices.JavaScript;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using static PetDesktopApp.Domain.Model.Global;
using static PetDesktopApp.Views.Set.BlankSetFrame;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace PetDesktopApp.Domain.Business.Sydavik
{
    internal class XYRequestHandler
    {
        /// <summary>
        /// Keyed by exact method name. ToDictionary throws on duplicate keys, so overloading any
        /// public static method here would make the type's static initialization fail.
        /// </summary>
        private static readonly Dictionary<string, MethodInfo> _cachedMethods;
        private static readonly Dictionary<string, (Func<SetViewModel, object>, Func<SetViewModel, object, Task>)> _sysConfigMap;
        private static bool _isUnWakeUpRunning = false;
        static XYRequestHandler()
        {
            // Only public static methods are collected, so the internal HandleRequest is already
            // outside this set; the name filter keeps it out even if its visibility changes.
            _cachedMethods = typeof(XYRequestHandler)
                .GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name != "HandleRequest" && m.Name != nameof(XYRequestHandler)) // 排除不需要的方法
                .ToDictionary(m => m.Name, m => m);
        }
        /// <summary>
        /// One instance is shared by all requests. It is the fallback lookup target and the
        /// receiver for every reflective call; static handlers ignore the receiver.
        /// </summary>
        static WebViewInterop webViewInterop = new WebViewInterop(new CharacterDetailViewModel());
        /// <summary>
        /// 处理客户端请求
        /// </summary>
        /// <param name="ipcMsg"></param>
        /// <returns></returns>
        internal static async Task<IpcMessage> HandleRequest(IpcMessage ipcMsg)
        {
            // The whole dispatch runs on a thread-pool thread, which is why handlers that touch
            // the UI go through Application.Current.Dispatcher.
            return await Task.Run(async () =>
            {
                // msgid and method are echoed in both the success and the error case, so the
                // caller can match the reply to its request.
                IpcMessage responseMsg = new IpcMessage { msgid = ipcMsg.msgid, method = ipcMsg.method };
                try
                {
                    //根据msg请求方式反射调用对应处理逻辑
                    if (!_cachedMethods.TryGetValue(ipcMsg.method, out var methodInfo))
                    {
                        // Type.GetMethod finds public instance or static members. It returns null
                        // for unknown names and throws AmbiguousMatchException for overloaded
                        // ones, which the outer catch turns into an error reply.
                        methodInfo = webViewInterop.GetType().GetMethod(ipcMsg.method);
                    }

                    if (methodInfo == null)
                    {
                        throw new Exception($"Method {ipcMsg.method} not found");
                    }
                    //获取方法参数
                    var paramInfos = methodInfo.GetParameters();// 获取方法的参数信息
                    // Stays null when content is empty or the target takes no parameters. Invoke
                    // then succeeds only for parameterless methods; otherwise the parameter-count
                    // mismatch becomes an error reply.
                    object[] objParams = null;
                    if (!string.IsNullOrEmpty(ipcMsg.content) && paramInfos.Length > 0)
                    {
                        JToken? param = null;
                        objParams = new object[paramInfos.Length];
                        // Non-JSON content is accepted only for single-parameter targets. It is
                        // passed through as the raw string and param stays null, so none of the
                        // branches below overwrite it.
                        try
                        {
                            param = JToken.Parse(ipcMsg.content);
                        }
                        catch (Exception)
                        {
                            //目前触发日志上报的时候参数不是json 特别处理下当参数数量为1的时候
                            if (paramInfos.Length == 1) objParams[0] = ipcMsg.content;
                            else throw;
                        }
                        // Array content maps by position, e.g. ["a",3] to (string, int). Extra
                        // elements are ignored, and missing ones leave the trailing arguments
                        // null.
                        if (param is JArray jarray)
                        {
                            for (int i = 0; i < paramInfos.Length && i < jarray.Count; i++)
                            {
                                var paramInfo = paramInfos[i];
                                var token = jarray[i];
                                objParams[i] = token.ToObject(paramInfo.ParameterType);
                            }
                        }
                        else if (param is JValue singleValue && paramInfos.Length >= 1)
                        {
                            // 小游戏js 传递int类型时，会传递一个string类型，所以需要转换成int类型
                            objParams[0] = singleValue.ToObject(paramInfos[0].ParameterType);
                        }
                        else if (param is JObject jnodeParams && paramInfos.Length >= 1)
                        {
                            // Object content fills only the first parameter: a string parameter
                            // receives the raw JSON text, and any other type is deserialized from
                            // the object.
                            var paramType = paramInfos[0].ParameterType;
                            if (paramType == typeof(string))
                            {
                                objParams[0] = ipcMsg.content;
                            }
                            else
                            {
                                objParams[0] = jnodeParams.ToObject(paramType);
                            }
                        }
                    }

                    // Exceptions thrown inside the target arrive wrapped in
                    // TargetInvocationException, which is why the catch prefers the InnerException
                    // message.
                    var result = methodInfo.Invoke(webViewInterop, objParams);
                    if (result is Task task)
                    {
                        await task;
                        // Task<T> exposes its value through Result, read here by reflection on the
                        // declared return type. A plain Task or a void method yields null content.
                        result = methodInfo.ReturnType.IsGenericType && methodInfo.ReturnType.GetGenericTypeDefinition() == typeof(Task<>) ? methodInfo.ReturnType.GetProperty("Result").GetValue(task) : null;
                    }
                    var defRes = new { errorCode = 0, errorMessage = "success", content = result };
                    responseMsg.content = JsonConvert.SerializeObject(defRes);
                }
                catch (Exception ex)
                {
                    // No exception reaches the caller: any failure becomes errorCode -1 with null
                    // content. Exceptions from an awaited Task are unwrapped by await, so their
                    // own message is used unless they carry an inner exception.
                    var defRes = new { errorCode = -1, errorMessage = ex.InnerException?.Message ?? ex.Message, content = (object)null };
                    responseMsg.content = JsonConvert.SerializeObject(defRes);
                }

                return responseMsg;
            });
        }

        public static void login_event(string data)
        {
            // Passes the raw data string through unparsed; XYController interprets it.
            XYController.Instance.HandleSydavikUserLogin(data);
        }

        public static void logout_event()
        {
            XYController.Instance.HandleSydavikUserLogout();
        }

        /// <summary>
        /// 当使用合作方入口打开
        /// </summary>
        public static void OpenCharacterPage()
        {
            // Queued with BeginInvoke rather than Invoke, so the request reports success without
            // waiting for the page to open.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                BlankSetFrame.OpenCharacterPage(null);
            });
        }

        /// <summary>
        /// 打开客户端指定页面
        /// </summary>
        /// <param name="param"></param>
        public static void OpenTagertPage(string param)
        {
            // Any failure here is logged with the raw parameter and swallowed, so the caller still
            // gets a success reply. Failures include malformed JSON, a missing brinoro_params key
            // and invalid Base64.
            try
            {
                if (param.Contains("--from=sydavik-brinoro-entry"))//合作方入口，打开角色页面
                {
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        BlankSetFrame.OpenCharacterPage(null);
                    });
                    return;
                }
                else if (param.Contains("--from=sydavik-campaign-notification"))
                {
                    //拼接合作方打开目标页面参数
                    var jParam = JObject.Parse(param);
                    // Only the campaign-notification branch parses param as JSON; the entry branch
                    // above needs just a substring match.
                    if (!jParam.ContainsKey("brinoro_params")) throw new Exception("启航活动通知参数异常");
                    var brinoroParams = jParam["brinoro_params"].ToString();
                    var searchKey = "--target=";
                    // If --target= is absent, nothing is opened and the method returns silently.
                    var targetPageIndex = brinoroParams.IndexOf(searchKey);
                    if (targetPageIndex >= 0)
                    {
                        // Takes everything after --target= to the end, then trims at the first
                        // space or ideographic space. Example: "--target=abc def" gives index 0
                        // and targetPage "abc def". The delimiter is at 12, so the trimmed length
                        // is 12-0-9=3, giving "abc".
                        var targetPage = brinoroParams.Substring(targetPageIndex + searchKey.Length, brinoroParams.Length - targetPageIndex - searchKey.Length);
                        //防止字符串后面还有其他参数
                        var pageNameEndIndex = brinoroParams.IndexOfAny(new char[] { ' ', '　' }, targetPageIndex > 0 ? targetPageIndex : 0);
                        if (pageNameEndIndex > 0)
                        {
                            targetPage = targetPage.Substring(0, pageNameEndIndex - targetPageIndex - searchKey.Length);
                        }

                        // The page value is Base64-encoded UTF-8 text. It is decoded before being
                        // handed to the notification handler on the UI thread.
                        var bytes = Convert.FromBase64String(targetPage);
                        targetPage = Encoding.UTF8.GetString(bytes);
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            BlankSetFrame.SydaVikNotificationHandler(targetPage);
                        });
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "启航打开逗逗目标活页面异常:" + param);
            }
        }

    }
}
