/*
 * Connects the app's login state to a separate process over window-message IPC. InitMessageWnd
 * creates a background MessageWindow whose incoming requests go to XYRequestHandler.HandleRequest,
 * and outgoing calls go through SendRequestAsync with methods such as GetUserStatus, Login and
 * Get/SetBrinoRoAutoRun. HandleSydavikUserLogin reads the external user, either from supplied JSON
 * or from an IPC query, and exchanges its token through LoginRequest.SydavikLogin for the app's
 * own tokens. Both login and logout read and write shared Global fields such as SydavikId, Token
 * and OemUserStatus. A NeedLoginEvent subscription made in the constructor opens the external
 * login popup, and outcomes are reported to VolcDataRequestManager and DataReporter.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Business.UserProfileManage;
using PetDesktopApp.Domain.Business.Gardelor;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using PetService.Http;
using PetService.Http.Login;
using Prism.Events;
using Prism.Ioc;

namespace PetDesktopApp.Domain.Business.Sydavik;

/// <summary>
/// Envelope for IPC replies: callers treat Code "ok" as success and take the payload from Data.
/// </summary>
public class ApiResponse<T> {
    [JsonPropertyName("code")]
    public string Code { get; set; }

    [JsonPropertyName("msg")]
    public string Message { get; set; }

    [JsonPropertyName("data")]
    public T Data { get; set; }
}


public class BrinoroAutorunInfo
{
    /// <summary>
    /// Nullable so a reply without the field can be told apart; GetBrinoroAutoRun treats null as
    /// failure.
    /// </summary>
    [JsonPropertyName("isRunning")]
    public bool? IsRunning { get; set; }
}

/// <summary>
/// Deserialized either from a GetUserStatus reply's Data or directly from the JSON passed to
/// HandleSydavikUserLogin.
/// </summary>
public class SydavikUserData
{
    [JsonPropertyName("isLoggedIn")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsLoggedIn { get; set; }

    [JsonPropertyName("uid")]
    public long? Uid { get; set; }

    [JsonPropertyName("deviceId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string DeviceId { get; set; }

    [JsonPropertyName("nickname")]
    public string Nickname { get; set; }
    /// <summary>
    /// An empty or missing Token makes the user count as not logged in, both at login and in
    /// PopupSydavikLogin.
    /// </summary>
    [JsonPropertyName("token")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Token { get; set; }
}



class XYController : SingletonBase<XYController>
{
    /// <summary>
    /// Overwritten on every HandleSydavikUserLogin call, possibly with null, and cleared on logout.
    /// </summary>
    private SydavikUserData _sydavikUerInfo;
    public SydavikUserData SydavikUerInfo
    {
        get => _sydavikUerInfo;
        set => _sydavikUerInfo = value;
    }

    public XYController()
    {
        // Each step is null-conditional, so without a container or aggregator nothing subscribes
        // and NeedLoginEvent will not open the popup.
        ContainerLocator.Container?.Resolve<IEventAggregator>()
            ?.GetEvent<NeedLoginEvent>()
            ?.Subscribe(PopupSydavikLogin);
    }

    /// <summary>
    /// 初始化控制窗口
    /// </summary>
    /// <returns></returns>
    public static async Task InitMessageWnd()
    {
        // The two strings are passed as window titles to CreateBackgroundWindow.
        await MessageWindow
            .CreateBackgroundWindow(XYRequestHandler.HandleRequest, "TITLE_XY_IPCHOST_BRINORO_{955fd5c6-3262-4fba-81f5-725eff71c21d}", "TITLE_XY_IPCHOST_DOUDOUPROXY");
    }


    /// <summary>
    /// Returns true only if the token exchange succeeds and the profile pull succeeds. With
    /// userInfo null or empty, the user is fetched over IPC; otherwise the string is parsed
    /// directly.
    /// </summary>
    public async Task<bool> HandleSydavikUserLogin(string? userInfo = null) {
        var xyUser = default(SydavikUserData);
        if (string.IsNullOrEmpty(userInfo)) {
            var res = await MessageWindow.SendRequestAsync(new IpcMessage {
                method = "GetUserStatus",
                content = ""
            });
            if (string.IsNullOrEmpty(res.content)) {
                LogUtil.LogError("get sydavik lonin info failed: response content is empty");
            } else {
                var result = JsonSerializer.Deserialize<ApiResponse<SydavikUserData>>(res.content);
                if (result == null || (result?.Code != "ok" || (result?.Code == "ok" && result.Data == null))) {
                    LogUtil.LogError("get sydavik lonin info failed:" + res.content);
                }
                // If parsing gave null, xyUser stays null and the missing-token branch below
                // handles it.
                xyUser = result?.Data;
            }

        } else {
            // The supplied JSON is a bare SydavikUserData, not wrapped in ApiResponse.
            xyUser = JsonSerializer.Deserialize<SydavikUserData>(userInfo);
        }
        // These are written before the token check, so a user without a token still has Uid and
        // DeviceId recorded.
        SydavikUerInfo = xyUser;
        Global.SydavikId = xyUser?.Uid;
        Global.SydavikDeviceID = xyUser?.DeviceId;
        // No token means no server call: the character id is reset, the status becomes UnLogin and
        // false is returned.
        if (string.IsNullOrEmpty(xyUser?.Token)) {
            LogUtil.LogInfo("the sydavik user is not logged in", true);
            InitGlobalDate();
            Global.OemUserStatus = OemUserStatus.UnLogin;
            return false;
        }
        var loginRes = await LoginRequest.SydavikLogin(xyUser.Token);
        if (loginRes == null || loginRes.ErrorCode != 0) {
            // Error code 41105 maps to UnBindPhone; any other error, or a null response, maps to
            // UnLogin.
            if (loginRes?.ErrorCode == 41105) {
                Global.OemUserStatus = OemUserStatus.UnBindPhone;
            } else {
                Global.OemUserStatus = OemUserStatus.UnLogin;
            }
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject() { ["type"] = "gardelor", ["error_msg"] = $"gardelor_login errorcode:{loginRes?.ErrorCode},{loginRes?.ErrorMessage}" });
            DataReporter.TrackEvent("ResultLogin", new Dictionary<string, object> {
                ["is_register"] = false,
                ["login_method"] = "sydavik",
                ["is_success"] = false,
                ["error_code"] = loginRes?.ErrorCode ?? -1,
                ["error_msg"] = loginRes?.ErrorMessage ?? "",
            }, null);
            LogUtil.LogError($"sydavik login fail,errorcode:{loginRes?.ErrorCode},{loginRes?.ErrorMessage}");
            InitGlobalDate();
            return false;
        }
        // Tokens and Login status are set before the profile pull, so a failed pull returns false
        // but leaves them in place.
        Global.Token = loginRes.Data.AccessToken ?? "";
        Global.RefreshToken = loginRes.Data.RefreshToken ?? "";
        Global.OemUserStatus = OemUserStatus.Login;
        var (isSuccess, msg) = await UserProfileManager.Instance.PullUserProfile();
        bool isRegister = loginRes.Data.IsRegister;
        // The registration event is posted whether or not the profile pull succeeds.
        if (isRegister) {
            VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_SUCCESS, new JObject { ["from"] = "sydavik" });
        }

        if (isSuccess) {
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_SUCCESS, new JObject { ["type"] = "sydavik", ["is_register"] = isRegister });
            // LogInEvent is published only after a successful profile pull.
            ContainerLocator.Container?.Resolve<IEventAggregator>()
                ?.GetEvent<LogInEvent>()
                ?.Publish();
        } else {
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = "sydavik", ["error_msg"] = "获取用户信息失败" });
            LogUtil.LogError("pull userprofile fail:" + msg);
        }
        DataReporter.TrackEvent("ResultLogin", new Dictionary<string, object> {
            ["is_register"] = isRegister,
            ["login_method"] = "sydavik",
            ["is_success"] = isSuccess,
            ["error_msg"] = isSuccess ? "" : msg,
        }, null);
        return isSuccess;

    }

    /// <summary>
    /// With an app token present, cleanup is left to LogOutEvent subscribers; without one, only the
    /// character id is reset here.
    /// </summary>
    public void HandleSydavikUserLogout() {
        LogUtil.LogInfo("the sydavik user is logout", true);
        if (!string.IsNullOrEmpty(Global.Token)) {
            ContainerLocator.Container?.Resolve<IEventAggregator>()
             ?.GetEvent<LogOutEvent>()
             ?.Publish(null);
        } else {
            InitGlobalDate();
        }
        SydavikUerInfo = null;
        Global.SydavikId = null;
        Global.OemUserStatus = OemUserStatus.UnLogin;
        // Runs after the Global fields are cleared, so the view model reads the logged-out state.
        ContainerLocator.Container?.Resolve<MainWindowViewModel>()?.InitSydavikUserStatus();
    }

    /// <summary>
    /// Returns false on an empty reply, a non-ok code or a missing isRunning; otherwise returns the
    /// reported flag.
    /// </summary>
    public static async Task<bool> GetBrinoroAutoRun() {
        var res = await MessageWindow.SendRequestAsync(new IpcMessage {
            method = "GetBrinoRoAutoRun",
            content = ""
        });
        if (string.IsNullOrEmpty(res.content)) {
            LogUtil.LogError("get brinoro auto run failed: response content is empty");
            return false;
        }
        var result = JsonSerializer.Deserialize<ApiResponse<BrinoroAutorunInfo>>(res.content);
        if (result?.Code != "ok" || result?.Data?.IsRunning == null) {
            LogUtil.LogError("get brinoro auto run failed: response content parse failed:" + res.content);
            return false;
        }
        return result.Data.IsRunning.Value;
    }
    public static async Task<bool> SetBrinoroAutoRun(bool isRunning) {
        // bool.ToString gives "True", so ToLower is needed for valid JSON, e.g.
        // {"isRunning":true}.
        var res = await MessageWindow.SendRequestAsync(new IpcMessage {
            method = "SetBrinoRoAutoRun",
            content = "{\"isRunning\":" + isRunning.ToString().ToLower() + "}"
        });
        // Posted before the reply is checked, so the wakeup event is sent even if the call fails.
        if (isRunning) {
            VolcDataRequestManager.Instance.Post(VolcEvents.XyCommon, new JObject {
                ["event_name"] = "wakeup",
                ["from"] = "点击唤醒按钮",
                ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                ["is_xy_logged"] = Global.SydavikId is > 0,
                ["is_wake"] = Global.RunModel == RunMode.Interactive
            });
        }

        if (string.IsNullOrEmpty(res.content)) {
            LogUtil.LogError("get brinoro auto run failed: response content is empty");
            return false;
        }
        // Only Code is checked; the payload is ignored.
        var result = JsonSerializer.Deserialize<ApiResponse<object>>(res.content);
        if (result?.Code != "ok") {
            LogUtil.LogError("get brinoro auto run failed: response content parse failed:" + res.content);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs on NeedLoginEvent with the caller's label. Without an ok reply carrying a token, it
    /// asks the other process for login; with one, it asks for phone binding.
    /// </summary>
    private async void PopupSydavikLogin(string from) {

        var res = await MessageWindow.SendRequestAsync(new IpcMessage {
            method = "GetUserStatus",
            content = ""
        });
        var result = default(ApiResponse<SydavikUserData>);
        if (!string.IsNullOrEmpty(res.content)) {
            result = JsonSerializer.Deserialize<ApiResponse<SydavikUserData>>(res.content);
        }
        if (result?.Code != "ok" || string.IsNullOrEmpty(result?.Data?.Token)) {
            // Fire-and-forget: the reply is discarded and this method does not wait for it.
            _ = MessageWindow.SendRequestAsync(new IpcMessage {
                method = "Login",
                content = "{\"needBindCellphone\":false}"
            });
            VolcDataRequestManager.Instance.Post(VolcEvents.XyCommon, new JObject {
                ["event_name"] = "exposure_xy_login",
                ["from"] = from,
                ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                ["is_xy_logged"] = Global.SydavikId is > 0,
                ["is_wake"] = Global.RunModel == RunMode.Interactive
            });
        } else {
            _ = MessageWindow.SendRequestAsync(new IpcMessage {
                method = "Login",
                content = "{\"needBindCellphone\":true}"
            });
            VolcDataRequestManager.Instance.Post(VolcEvents.XyCommon, new JObject {
                ["event_name"] = "exposure_xy_phone_bind",
                ["from"] = from,
                ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                ["is_xy_logged"] = Global.SydavikId is > 0,
                ["is_wake"] = Global.RunModel == RunMode.Interactive
            });
        }
        DataReporter.TrackEvent("XyExposureXyLogin", new Dictionary<string, object> {
            ["from"] = from,
            ["is_wake"] = Global.RunModel == RunMode.Interactive,
            ["login_or_bind"] = string.IsNullOrEmpty(result?.Data?.Token) ? "登录弹窗" : "绑定手机号弹窗"

        }, null);
    }

    /// <summary>
    /// Called when a login attempt ends without a logged-in user, or on logout without an app
    /// token.
    /// </summary>
    private  void InitGlobalDate()
    {
        Global.CurrentCharaterId = 1;
    }
}
