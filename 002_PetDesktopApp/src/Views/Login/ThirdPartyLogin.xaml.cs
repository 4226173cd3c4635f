/*
 * Hosts a third-party sign-in or account-binding page in a WebView and turns the authorization
 * code it returns into a login or bind result, which is published on the Prism event aggregator.
 * Callers set ThirdPartType and then call InitializeLoginType, which sends QQ and WX to the login
 * setup and VerifyQQ and VerifyWX to the bind setup. For the WX types, a generated HTML page hosts
 * the WxLogin widget and hands code and state to the host object; WXLoginCmd, subscribed to
 * WXJumpRedirectEvent on Loaded, checks the state against expectedWXState before calling OAuth.
 * For the QQ types, the WebView opens the authorize URL, and a NavigationCompleted handler reads
 * code and state from the redirect URL. Unloaded removes the subscription and disposes the
 * WebView, and telemetry is posted on success and on failure.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using EventBus = PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.OAuth;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Login;
using PetService.Http;
using PetService.Http.Login;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Login
{
    /// <summary>
    /// ThirdPartyLogin.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartyLogin : UserControl
    {
        public ThirdPartyLogin()
        {
            this.InitializeComponent();
            // The event subscription and WebView teardown are tied to the control entering and
            // leaving the visual tree, not to construction; the page itself is only loaded when
            // InitializeLoginType is called.
            this.Loaded += this.OnThirdPartyLoginLoaded;
            this.Unloaded += this.OnThirdPartyLoginUnloaded;
        }

        #region properties
        /// <summary>
        /// 关联的三方登录类型，内部决定使用哪套OAuth参数
        /// </summary>
        public TripartitleLoginType ThirdPartType { get; set; } = TripartitleLoginType.WX;
        #endregion

        #region method
        /// <summary>
        /// 微信登录回调
        /// </summary>
        /// <param name="info"></param>
        private void WXLoginCmd(EventBus.WXJumpRedirectInfo info)
        {
            try
            {
                // Only the two WX types react to this event; for QQ and VerifyQQ it does nothing,
                // because their code is read from the redirect URL by QQHandler instead.
                if (this.ThirdPartType == TripartitleLoginType.WX)
                {
                    // The redirect is reported before any validation, so it is counted even when
                    // the code or state check below rejects it.
                    VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_JUMP_REDIRECT, new Newtonsoft.Json.Linq.JObject()
                    {
                        { "type", this.ThirdPartType.ToString() }
                    });
                    string code = info.Code;
                    // The code is used only when it is non-empty and the state equals the value
                    // stored by the latest WX setup. expectedWXState stays null until
                    // InitializeAsyncForLogin or InitializeAsyncForBind runs, so a redirect
                    // arriving earlier is dropped. Example: the setup stores state S; a callback
                    // with State S and Code C goes on to the exchange, while a callback with any
                    // other state is ignored silently.
                    if (!string.IsNullOrEmpty(code) && this.expectedWXState != null && info.State == this.expectedWXState)
                    {
                        // Prism's default subscription runs on the publisher's thread, so the
                        // exchange, event publishing and dialog are marshalled onto the UI thread.
                        // The lambda is async, so Invoke returns at its first await, and the rest
                        // runs later on the UI thread.
                        this.Dispatcher.Invoke(async () =>
                        {
                            // The first argument is 1 on the QQ paths and 2 on the WX paths in
                            // this control; OAuth exchanges the code for the tokens used below.
                            var resp = await OAuth.QQOrWXLogin(2, code);
                            // Success needs both a response and ErrorCode 0. A null response goes
                            // to the else branch, where the null-conditional reads give null error
                            // fields.
                            if (resp != null && resp.ErrorCode == 0)
                            {
                                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_SUCCEED, new Newtonsoft.Json.Linq.JObject()
                            {
                                { "type", this.ThirdPartType.ToString() }
                            });
                                // Tokens and the IsRegister flag are handed off through
                                // QQOrWXLoginEvent. This control does not store them; whatever
                                // subscribes to that event completes the login.
                                global::PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.QQOrWXLoginEvent>().Publish(new EventBus.QQOrWXLoginInfo()
                                {
                                    type = this.ThirdPartType,
                                    AccessToken = resp.Data.AccessToken,
                                    RefreshToken = resp.Data.RefreshToken,
                                    IsRegister = resp.Data.IsRegister
                                });

                            }
                            else
                            {
                                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_FAILURE, new Newtonsoft.Json.Linq.JObject()
                            {
                                { "type", this.ThirdPartType.ToString() },
                                { "ErrorCode", resp?.ErrorCode },
                                { "ErrorMsg", resp?.ErrorMessage }
                            });
                                DialogMessageBox.Show(resp?.ErrorMessage, "", MessageBoxButton.OK, 350, true, null, null);
                            }
                        });


                    }
                }
                else if (this.ThirdPartType == TripartitleLoginType.VerifyWX)
                {
                    // The bind path logs locally instead of posting the redirect telemetry used by
                    // the login path.
                    LogUtil.LogInfo("verify page begin:" + this.ThirdPartType.ToString() + ",tripartite jump redirect url", true);
                    string code = info.Code;
                    if (!string.IsNullOrEmpty(code) && this.expectedWXState != null && info.State == this.expectedWXState)
                    {
                        this.Dispatcher.Invoke(async () =>
                        {
                            // Same exchange input as the login path, but the code is sent to the
                            // bind call.
                            var resp = await OAuth.QQOrWXBind(2, code);
                            // Any non-null response is published, including one with a non-zero
                            // ErrorCode, so the subscriber to QQOrWXVerifyEvent must check
                            // ErrorCode itself. A null response publishes nothing and shows no
                            // dialog.
                            if (resp != null)
                            {
                                global::PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.QQOrWXVerifyEvent>().Publish(new EventBus.QQOrWXVerifyInfo()
                                {
                                    type = this.ThirdPartType,
                                    ErrorCode = resp.ErrorCode,
                                    ErrorMessage = resp.ErrorMessage,
                                    Data = resp.Data
                                });
                            }
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                // Only exceptions raised on the synchronous path reach this handler. Each one is
                // logged, reported as a load failure with its type, and shown with the localized
                // load_failed text.
                LogUtil.LogError("加载三方登录页面失败，" + ex.ToString());

                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_LOAD_FAILURE, new Newtonsoft.Json.Linq.JObject()
                {
                    { "type", this.ThirdPartType.ToString() },
                    { "errormsg", ex.ToString() }
                });

                DialogMessageBox.Show(global::PetDesktopApp.Assets.LanguageSourse.Language.load_failed, "", MessageBoxButton.OK, 350, true, null, null);
            }
        }

        /// <summary>
        /// 页面初始化拉起相关登录页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThirdPartyLoginLoaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler first keeps exactly one subscription if Loaded fires more than
            // once. Otherwise a single redirect could run the code exchange twice.
            Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.WXJumpRedirectEvent>().Unsubscribe(this.WXLoginCmd);
            Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.WXJumpRedirectEvent>().Subscribe(this.WXLoginCmd);
        }

        /// <summary>
        /// 初始化显示内容
        /// </summary>
        public void InitializeLoginType()
        {
            // Must run after ThirdPartType is set, because the choice of page is made here. A type
            // outside these four loads nothing.
            if (this.ThirdPartType == TripartitleLoginType.QQ || this.ThirdPartType == TripartitleLoginType.WX)
            {
                this.InitializeAsyncForLogin();
            }
            else if (this.ThirdPartType == TripartitleLoginType.VerifyWX || this.ThirdPartType == TripartitleLoginType.VerifyQQ)
            {
                this.InitializeAsyncForBind();
            }
        }

        private void OnThirdPartyLoginUnloaded(object sender, RoutedEventArgs e)
        {
            // Without this unsubscribe, the aggregator would keep calling WXLoginCmd on a control
            // that is no longer shown.
            Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.WXJumpRedirectEvent>().Unsubscribe(this.WXLoginCmd);

            // Runs before Dispose, and mirrors the NavigationCompletedSubscribe call made by the
            // QQ setups.
            this.WebView.NavigationCompletedUnsubscribe();
            // A failure during disposal is reported to both telemetry sinks and swallowed, so
            // unloading the control always completes.
            try
            {
                this.WebView.Dispose();
            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE, new Newtonsoft.Json.Linq.JObject()
                {
                    { "errormsg", ex.ToString() }
                });
                DataReporter.TrackEvent(TrackEvents.Webview2DestroyFailure, new()
                {
                    { "errormsg", ex.ToString() },
                });
            }
        }

        /// <summary>
        /// 用于登陆页面
        /// </summary>
        public async void InitializeAsyncForLogin()
        {
            // The QQ state is a local captured by QQHandler, not a field. Each setup call
            // therefore pairs its own state with its own handler, and on the WX path it stays
            // null, so the handler can never accept a code there.
            string? expectedQQState = null;
            // Runs after each completed navigation of the WebView. Pages of the authorize flow
            // that do not start with the redirect URI pass through untouched; only the final
            // redirect carries the code.
            Action<object, EventArgs> QQHandler = (s, e) =>
            {
                try
                {
                    // Runs on the UI thread to read WebView state. Invoke rethrows exceptions from
                    // this synchronous part into the surrounding catch.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.WebView != null)
                        {
                            // The sender is the CoreWebView2, so Source is the URL whose
                            // navigation just completed.
                            string currentUrl = (s as CoreWebView2).Source;
                            if (this.ThirdPartType == TripartitleLoginType.QQ)
                            {
                                // A prefix match is used because the redirect arrives with a query
                                // string. Example: with redirect URI R, the URL R?code=C&state=S
                                // matches, and the query is parsed next.
                                if (currentUrl.StartsWith(QQ_REDIRECT_URI))
                                {
                                    // ParseQueryString URL-decodes the values; a missing key reads
                                    // back as null, which the checks below reject.
                                    NameValueCollection queryParameters = HttpUtility.ParseQueryString(new Uri(currentUrl).Query);

                                    // 获取特定查询参数的值
                                    string code = queryParameters["code"];
                                    // Same rule as the WX path: the code must be non-empty, and
                                    // the returned state must equal the one generated for this
                                    // navigation, or the redirect is ignored.
                                    if (!string.IsNullOrEmpty(code) && expectedQQState != null && queryParameters["state"] == expectedQQState)
                                    {
                                        this.Dispatcher.Invoke(async () =>
                                        {
                                            var resp = await OAuth.QQOrWXLogin(1, code);
                                            if (resp != null && resp.ErrorCode == 0)
                                            {
                                                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_SUCCEED, new Newtonsoft.Json.Linq.JObject()
                                            {
                                                { "type", this.ThirdPartType.ToString() }
                                            });
                                                global::PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.QQOrWXLoginEvent>().Publish(new EventBus.QQOrWXLoginInfo()
                                                {
                                                    type = this.ThirdPartType,
                                                    AccessToken = resp.Data.AccessToken,
                                                    RefreshToken = resp.Data.RefreshToken,
                                                    IsRegister = resp.Data.IsRegister
                                                });

                                            }
                                            else
                                            {
                                                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_FAILURE, new Newtonsoft.Json.Linq.JObject()
                                            {
                                                { "type", this.ThirdPartType.ToString() },
                                                { "ErrorCode", resp?.ErrorCode },
                                                { "ErrorMsg", resp?.ErrorMessage }
                                            });
                                                // Unlike the WX path, a missing message is replaced
                                                // with an empty string before the dialog is shown.
                                                DialogMessageBox.Show(resp?.ErrorMessage ?? "", "", MessageBoxButton.OK, 350, true, null, null);
                                            }
                                        });


                                    }
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogUtil.LogError("加载三方登录页面失败，" + ex.ToString());

                    VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_LOAD_FAILURE, new Newtonsoft.Json.Linq.JObject()
                    {
                        { "type", this.ThirdPartType.ToString() },
                        { "errormsg", ex.ToString() }
                    });

                    DialogMessageBox.Show(global::PetDesktopApp.Assets.LanguageSourse.Language.load_failed, "", MessageBoxButton.OK, 350, true, null, null);
                }
            };

            try
            {
                if (this.ThirdPartType == TripartitleLoginType.WX)
                {
                    // Each call generates a fresh state and overwrites the stored one, so a
                    // callback from an earlier WX page no longer matches.
                    string state = GoogleOauth.GenerateRandomDataBase64url(32);
                    this.expectedWXState = state;
                    string redirectOrigin = new Uri(WX_REDIRECT_URI).GetLeftPart(UriPartial.Authority);
                    string encodedWXRedirectUri = HttpUtility.UrlEncode(WX_REDIRECT_URI, Encoding.UTF8);
                    var url = $"{WX_OPEN_URI}?appid={WXAppId}&redirect_uri={encodedWXRedirectUri}&response_type=code&scope=snsapi_login&state={state}&style=black#wechat_redirect";

                    // The embedded stylesheet is turned into UTF-8 bytes, then into unpadded
                    // base64url, and passed to the widget as a data URL through its href option.
                    // If the resource is missing, ReadEmbeddedResource returns an empty string,
                    // and the widget gets an empty stylesheet.
                    string css = GoogleOauth.Base64UrlEncodeNoPadding(Encoding.UTF8.GetBytes(
                       ReadEmbeddedResource("PetDesktopApp.Assets.Styles.WXCode.css")
                    ));
                    // Doubled braces and doubled quotes in this interpolated verbatim string
                    // become literal braces and quotes in the HTML. Only WXAppId, WX_REDIRECT_URI,
                    // state, css and redirectOrigin are inserted. The page loads the widget script
                    // with self_redirect enabled, so the redirect stays inside the widget's frame.
                    // The page then forwards each message from the redirect origin to the host
                    // object's Receive(code, state). getWV2 first tries the WebView2 host object,
                    // then binds the CefSharp object once and reuses it, and throws if neither
                    // exists.
                    WebView.NavigateToString($@"
                                <html lang=""en"">
                                    <head>
                                        <style>
                                        iframe  {{
                                            width: 100%;
                                            height: 100%;
                                            box-sizing: border-box !important;;
                                        }}
                                        </style>
                                    </head>
                                    <body style=""margin: 0px;height:100vh;width:100vw"" >
                                        <div id=""login_container"" style=""height:100vh;width:100vw;overflow: hidden;""></div>
                                    </body>
                                    <script src=""https://res.wx.qq.com/connect/zh_CN/htmledition/js/wxLogin.js""></script>
                                    <script>
                                        let isNativeInteropHelperBound = false;
                                        async function getWV2() {{
                                          if (
                                            typeof window.top.chrome !== ""undefined"" &&
                                            typeof window.top.chrome.webview !== ""undefined""
                                          ) {{
                                            return window.top.chrome.webview.hostObjects.nativeInteropHelper;
                                          }}
                                          if (typeof window.top.CefSharp !== ""undefined"") {{
                                            if (!isNativeInteropHelperBound) {{
                                              await window.top.CefSharp.BindObjectAsync(""nativeInteropHelper"");
                                              isNativeInteropHelperBound = true;
                                            }}
                                            return nativeInteropHelper;
                                          }}
                                            throw new Error(""Neither WebView2 (chrome.webview) nor CefSharp is defined."");
                                        }}


                                        var obj = new WxLogin({{
                                            self_redirect: true,
                                            id: ""login_container"",
                                            appid: ""{WXAppId}"",
                                            scope: ""snsapi_login"",
                                            redirect_uri: ""{WX_REDIRECT_URI}"",
                                            state: ""{state}"",
                                            style: ""black"",
                                            fast_login : 0,
                                            href: ""data:text/css;base64,{css}""
                                        }});
                                        window.addEventListener('message', async function(event) {{
                                            if (event.origin !== ""{redirectOrigin}"") {{
                                                return;
                                            }}
                                            const nativeInteropHelper = await getWV2();
                                            if (nativeInteropHelper) {{
                                                nativeInteropHelper.Receive(event.data.code, event.data.state);
                                            }}
                                        }});
                                   </script>
                                </html>");
                }
                else if (this.ThirdPartType == TripartitleLoginType.QQ)
                {
                    // The previous navigation handler is removed before the new one is attached. A
                    // second setup call then leaves no handler waiting on an older state.
                    this.WebView.NavigationCompletedUnsubscribe();
                    var state = GoogleOauth.GenerateRandomDataBase64url(32);
                    expectedQQState = state;
                    var encodedQQRedirectUri = HttpUtility.UrlEncode(QQ_REDIRECT_URI, Encoding.UTF8);
                    // The client id, encoded redirect URI and fresh state are sent with a
                    // response_type of code. The redirect later brings back the same state next to
                    // the code.
                    string url = $"{QQ_OPEN_URI}?response_type=code&client_id={QQAppId}&redirect_uri={encodedQQRedirectUri}&state={state}&scope=get_user_info&display=PC";
                    // Setting Source starts the navigation; QQHandler is attached right after it.
                    this.WebView.Source = url;
                    this.WebView.NavigationCompletedSubscribe(QQHandler);
                }
            }
            catch (Exception ex)
            {
                // Setup errors, such as a failed resource read or navigation call, are logged,
                // reported as load failures, and shown with the localized load_failed text.
                LogUtil.LogError("加载三方登录页面失败，" + ex.ToString());

                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_IN_TRIPARTITE_LOAD_FAILURE, new Newtonsoft.Json.Linq.JObject()
                {
                    { "type", this.ThirdPartType.ToString() },
                    { "errormsg", ex.ToString() }
                });

                DialogMessageBox.Show(global::PetDesktopApp.Assets.LanguageSourse.Language.load_failed, "", MessageBoxButton.OK, 350, true, null, null);
            }
        }

        /// <summary>
        /// 用于绑定的页面
        /// </summary>
        public async void InitializeAsyncForBind()
        {
            // Mirrors InitializeAsyncForLogin but for account binding: it matches the Verify
            // types, calls QQOrWXBind, publishes QQOrWXVerifyEvent, and reports failures under
            // VERIFY_PAGE.
            string? expectedQQState = null;
            Action<object, EventArgs> QQHandler = (s, e) =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.WebView != null)
                        {
                            string currentUrl = (s as CoreWebView2).Source;
                            if (this.ThirdPartType == TripartitleLoginType.VerifyQQ)
                            {
                                if (currentUrl.StartsWith(QQ_REDIRECT_URI))
                                {
                                    // Logs only when the redirect URI is reached, before the code
                                    // and state are checked.
                                    LogUtil.LogInfo("verify page begin:" + this.ThirdPartType.ToString() + ",tripartite jump redirect url", true);
                                    NameValueCollection queryParameters = HttpUtility.ParseQueryString(new Uri(currentUrl).Query);

                                    // 获取特定查询参数的值
                                    string code = queryParameters["code"];
                                    if (!string.IsNullOrEmpty(code) && expectedQQState != null && queryParameters["state"] == expectedQQState)
                                    {
                                        this.Dispatcher.Invoke(async () =>
                                        {
                                            // 1 marks QQ here, as on the login path.
                                            var resp = await OAuth.QQOrWXBind(1, code);
                                            // As on the WX bind path, any non-null response is
                                            // published whatever its ErrorCode, and the subscriber
                                            // decides the outcome.
                                            if (resp != null)
                                            {
                                                global::PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>().GetEvent<EventBus.QQOrWXVerifyEvent>().Publish(new EventBus.QQOrWXVerifyInfo()
                                                {
                                                    type = this.ThirdPartType,
                                                    ErrorCode = resp.ErrorCode,
                                                    ErrorMessage = resp.ErrorMessage,
                                                    Data = resp.Data
                                                });
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures are reported under VERIFY_PAGE with a state label, keeping
                    // bind-page errors apart from login-page errors.
                    LogUtil.LogError("加载三方验证页面失败，" + ex.ToString());
                    VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, new Newtonsoft.Json.Linq.JObject()
                    {
                        { "state", "tripartite load failure" },
                        { "type", this.ThirdPartType.ToString() },
                        { "errormsg", ex.ToString() }
                    });

                    DialogMessageBox.Show(global::PetDesktopApp.Assets.LanguageSourse.Language.load_failed, "", MessageBoxButton.OK, 350, true, null, null);
                }
            };

            try
            {
                // Stores its state in the same expectedWXState field that the VerifyWX branch of
                // WXLoginCmd checks against.
                if (this.ThirdPartType == TripartitleLoginType.VerifyWX)
                {
                    string state = GoogleOauth.GenerateRandomDataBase64url(32);
                    this.expectedWXState = state;
                    string redirectOrigin = new Uri(WX_REDIRECT_URI).GetLeftPart(UriPartial.Authority);
                    string encodedWXRedirectUri = HttpUtility.UrlEncode(WX_REDIRECT_URI, Encoding.UTF8);
                    var url = $"{WX_OPEN_URI}?appid={WXAppId}&redirect_uri={encodedWXRedirectUri}&response_type=code&scope=snsapi_login&state={state}&style=black#wechat_redirect";

                    string css = GoogleOauth.Base64UrlEncodeNoPadding(Encoding.UTF8.GetBytes(
                       ReadEmbeddedResource("PetDesktopApp.Assets.Styles.WXCode.css")
                    ));
                    // The same host page as the login setup. What tells login and bind apart is
                    // ThirdPartType, which WXLoginCmd reads when the code comes back.
                    WebView.NavigateToString($@"
                                <html lang=""en"">
                                    <head>
                                        <style>
                                        iframe  {{
                                            width: 100%;
                                            height: 100%;
                                            box-sizing: border-box !important;;
                                        }}
                                        </style>
                                    </head>
                                    <body style=""margin: 0px;height:100vh;width:100vw"" >
                                        <div id=""login_container"" style=""height:100vh;width:100vw;overflow: hidden;""></div>
                                    </body>
                                    <script src=""https://res.wx.qq.com/connect/zh_CN/htmledition/js/wxLogin.js""></script>
                                    <script>
                                        let isNativeInteropHelperBound = false;
                                        async function getWV2() {{
                                          if (
                                            typeof window.top.chrome !== ""undefined"" &&
                                            typeof window.top.chrome.webview !== ""undefined""
                                          ) {{
                                            return window.top.chrome.webview.hostObjects.nativeInteropHelper;
                                          }}
                                          if (typeof window.top.CefSharp !== ""undefined"") {{
                                            if (!isNativeInteropHelperBound) {{
                                              await window.top.CefSharp.BindObjectAsync(""nativeInteropHelper"");
                                              isNativeInteropHelperBound = true;
                                            }}
                                            return nativeInteropHelper;
                                          }}
                                            throw new Error(""Neither WebView2 (chrome.webview) nor CefSharp is defined."");
                                        }}


                                        var obj = new WxLogin({{
                                            self_redirect: true,
                                            id: ""login_container"",
                                            appid: ""{WXAppId}"",
                                            scope: ""snsapi_login"",
                                            redirect_uri: ""{WX_REDIRECT_URI}"",
                                            state: ""{state}"",
                                            style: ""black"",
                                            fast_login : 0,
                                            href: ""data:text/css;base64,{css}""
                                        }});
                                        window.addEventListener('message', async function(event) {{
                                            if (event.origin !== ""{redirectOrigin}"") {{
                                                return;
                                            }}
                                            const nativeInteropHelper = await getWV2();
                                            if (nativeInteropHelper) {{
                                                nativeInteropHelper.Receive(event.data.code, event.data.state);
                                            }}
                                        }});
                                   </script>
                                </html>");

                    // Logged only after the page has been handed to the WebView without throwing.
                    LogUtil.LogInfo("verify page begin:" + this.ThirdPartType.ToString(), true);
                }
                else if (this.ThirdPartType == TripartitleLoginType.VerifyQQ)
                {
                    // Removes any earlier handler, so only the handler holding this call's state
                    // reacts to the redirect.
                    this.WebView.NavigationCompletedUnsubscribe();
                    var state = GoogleOauth.GenerateRandomDataBase64url(32);
                    expectedQQState = state;
                    var encodedQQRedirectUri = HttpUtility.UrlEncode(QQ_REDIRECT_URI, Encoding.UTF8);
                    string url = $"{QQ_OPEN_URI}?response_type=code&client_id={QQAppId}&redirect_uri={encodedQQRedirectUri}&state={state}&scope=get_user_info&display=PC";
                    this.WebView.Source = url;
                    this.WebView.NavigationCompletedSubscribe(QQHandler);
                    // Logged after the handler is attached, once navigation has been started.
                    LogUtil.LogInfo("verify page begin:" + this.ThirdPartType.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError("加载三方验证页面失败，" + ex.ToString());

                VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, new Newtonsoft.Json.Linq.JObject()
                {
                    { "state", "tripartite load failure" },
                    { "type", this.ThirdPartType.ToString() },
                    { "errormsg", ex.ToString() }
                });
                DialogMessageBox.Show(global::PetDesktopApp.Assets.LanguageSourse.Language.load_failed, "", MessageBoxButton.OK, 350, true, null, null);
            }
        }

        /// <summary>
        /// The name must be the full manifest resource name, with the namespace and folders joined
        /// by dots. A missing resource returns an empty string instead of throwing. StreamReader
        /// reads as UTF-8 by default, honouring a byte order mark if there is one.
        /// </summary>
        private string ReadEmbeddedResource(string resourceName)
        {
            using (Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return string.Empty;
                using (StreamReader reader = new StreamReader(stream)) return reader.ReadToEnd();
            }
        }
        #endregion


        #region field
        /// <summary>
        /// Shared by every instance. Both setups insert these app ids into the authorize URL or the
        /// widget options.
        /// </summary>
        private static string WXAppId = "YOUR_WECHAT_APP_ID";
        private static string QQAppId = "YOUR_QQ_APP_ID";
        private static string WX_OPEN_URI = "https://open.weixin.qq.com/connect/qrconnect";
        private static string QQ_OPEN_URI = "https://graph.qq.com/oauth2.0/authorize";
        /// <summary>
        /// The WX origin check and the QQ prefix check are both derived from these redirect URIs,
        /// which hold the same value.
        /// </summary>
        private static string WX_REDIRECT_URI = "https://www.petapp.example/pc-login-loading/index.html";
        private static string QQ_REDIRECT_URI = "https://www.petapp.example/pc-login-loading/index.html";
        /// <summary>
        /// The state of the latest WX or VerifyWX setup. It is null until a WX setup runs, and
        /// WXLoginCmd accepts only a matching State.
        /// </summary>
        private string? expectedWXState;

        #endregion
    }
}
