/*
 * Describes the JSON body of a request that reports analytics events to Volc, along with the event
 * name strings and a parameter helper that go with it. A VolcRequest bundles one User, one Header
 * and an array of Event entries. The JsonPropertyName and JsonIgnore attributes set the keys and
 * null handling when the object is written with System.Text.Json. Header fills most of its fields
 * from initializers that read Global, Config and AuthorizeManager each time a Header is
 * constructed, so a header holds those values as they were at that moment. VolcEvents holds the
 * event name strings, plus a set of five install-lifecycle names. VolcEventParam returns an empty
 * JObject for building extra parameters.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetService.Http;

namespace PetDesktopApp.Helper.Volc.data;

/// <summary>
/// 送往火山的事件
/// </summary>
public class VolcRequest
{
    /// <summary>
    /// Identity block of the request. It has no JsonPropertyName, so the default System.Text.Json
    /// policy writes it under the key "user" exactly as spelled. It has no initializer either, so
    /// it stays null until assigned, and with default options a null is written as JSON null rather
    /// than left out.
    /// </summary>
    public User user { get; set; }

    /// <summary>
    /// Header block, written as "header". It is null until a caller assigns one. Because Header's
    /// defaults are filled in when it is constructed, a Header built early and reused later keeps
    /// the global values it read at that time.
    /// </summary>
    public Header header { get; set; }

    /// <summary>
    /// The batch of events in this request, written as a JSON array in the same order as the array
    /// elements. It is null until set. An empty array is written as [], which is different from
    /// null.
    /// </summary>
    public Event[] events { get; set; }

    /// <summary>
    /// User identity for the request. UserUniqueID has no initializer and starts as null, while
    /// DeviceID and AnonymousId start as "". None of the three carries a JsonIgnore condition, so a
    /// null id is written as null and an empty one as "", never omitted.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Null unless set. Unlike the optional header ids below it has no WhenWritingNull
        /// condition, so an unset value still appears as "user_unique_id": null.
        /// </summary>
        [JsonPropertyName("user_unique_id")]
        public string UserUniqueID { get; set; }

        /// <summary>
        /// Defaults to "" so the key is always present. A caller that has no device id sends an
        /// empty string rather than dropping the field.
        /// </summary>
        [JsonPropertyName("device_id")]
        public string DeviceID { get; set; } = "";

        /// <summary>
        /// Same rule as DeviceID: "" by default and always written.
        /// </summary>
        [JsonPropertyName("anonymous_id")]
        public string AnonymousId { get; set; } = "";
    }

    /// <summary>
    /// Header fields shared by every event in the request. Each property initializer runs once per
    /// new Header, so constructing one dereferences Global.Channel, Global.WebID and
    /// AuthorizeManager.Instance right then. If AuthorizeManager.Instance were null, construction
    /// would throw a NullReferenceException, because the ?? "main" fallback only covers a null
    /// ProductType. Values assigned after construction replace these defaults for that instance
    /// only.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// Get-only and computed, so it always equals AppRegion. The same value is written twice,
        /// under "brinoro-region" and under "app_region". With the default AppRegion of "", both
        /// keys come out as "". Setting AppRegion to "EU" makes both "EU", and the two can't be set
        /// apart.
        /// </summary>
        [JsonPropertyName("brinoro-region")]
        public string BrinoroRegion => AppRegion;

        /// <summary>
        /// No default and no ignore condition, so it is written as null unless the caller sets it.
        /// </summary>
        [JsonPropertyName("data-appid")]
        public string DataAppId { get; set; }

        /// <summary>
        /// Nullable with WhenWritingNull, so the "vip_state" key is left out entirely when no value
        /// is set. Zero is not null, so a VipState of 0 is still written as 0.
        /// </summary>
        [JsonPropertyName("vip_state")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? VipState { get; set; }

        /// <summary>
        /// Left out of the JSON when null. Only null is skipped: an empty string "" is still
        /// written as "gardelor_device_id": "". The gardelor prefix also appears in the VolcEvents
        /// values gardelor_exception and gardelor_startup.
        /// </summary>
        [JsonPropertyName("gardelor_device_id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string GardelorDeviceID { get; set; }

        /// <summary>
        /// Same null-skipping rule as GardelorDeviceID. The sydavik prefix matches the VolcEvents
        /// values sydavik_exception, sydavik_startup and sydavik_common.
        /// </summary>
        [JsonPropertyName("sydavik_device_id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string SydavikDeviceID { get; set; }

        /// <summary>
        /// A fixed literal that is sent unchanged unless a caller overwrites it on this instance.
        /// </summary>
        [JsonPropertyName("app_name")]
        public string AppName { get; set; } = "Hakko";

        /// <summary>
        /// A fixed literal package identifier, kept as written.
        /// </summary>
        [JsonPropertyName("app_package")]
        public string AppPackage { get; set; } = "doudouyouxihuoban";

        /// <summary>
        /// Reads Global.Channel.Value when the Header is constructed, so a later change to the
        /// channel affects only headers built afterwards.
        /// </summary>
        [JsonPropertyName("app_channel")]
        public string AppChannel { get; set; } = Global.Channel.Value;

        /// <summary>
        /// Falls back to "main" only when ProductType is null. An empty string is not null, so a
        /// ProductType of "" is sent as "". Example: ProductType null gives "main", and ProductType
        /// "lite" gives "lite".
        /// </summary>
        [JsonPropertyName("product_type")]
        public string ProductType { get; set; } = AuthorizeManager.Instance.ProductType ?? "main";

        /// <summary>
        /// Like AppChannel, this reads Global.WebID.Value once, at construction.
        /// </summary>
        [JsonPropertyName("download_web_id")]
        public string WebID { get; set; } = Global.WebID.Value;

        /// <summary>
        /// AppVersion and AppVersionMinor both start from the same Global.Version, so the two keys
        /// carry identical values unless a caller overrides one of them.
        /// </summary>
        [JsonPropertyName("app_version")]
        public string AppVersion { get; set; } = Domain.Model.Global.Version;

        /// <summary>
        /// The same "windows" value is also sent by AppPlatform2 under "app-platform", a key that
        /// differs only by a hyphen. The two are separate properties, so changing one leaves the
        /// other as it was.
        /// </summary>
        [JsonPropertyName("app_platform")]
        public string AppPlatform { get; set; } = "windows";

        /// <summary>
        /// Hyphenated twin of "app_platform". It has to be set on its own if the value ever
        /// changes.
        /// </summary>
        [JsonPropertyName("app-platform")]
        public string AppPlatform2 { get; set; } = "windows";

        /// <summary>
        /// OsName is fixed, while OsVersion right below it defaults to "". Nothing in this file
        /// fills in the real OS version.
        /// </summary>
        [JsonPropertyName("os_name")]
        public string OsName { get; set; } = "windows";

        /// <summary>
        /// Empty by default and always written, never omitted.
        /// </summary>
        [JsonPropertyName("os_version")]
        public string OsVersion { get; set; } = "";

        /// <summary>
        /// Same source as AppVersion, so both keys carry the same version string unless a caller
        /// overrides one of them.
        /// </summary>
        [JsonPropertyName("app_version_minor")]
        public string AppVersionMinor { get; set; } = Domain.Model.Global.Version;

        /// <summary>
        /// Empty by default. Like OsVersion it is written as "" unless a caller supplies a value.
        /// </summary>
        [JsonPropertyName("device_model")]
        public string DeviceModel { get; set; } = "";

        /// <summary>
        /// A literal default, sent as written.
        /// </summary>
        [JsonPropertyName("ab_sdk_version")]
        public string AbSdkVersion { get; set; } = "dev";

        /// <summary>
        /// The same "windows" literal used for the platform and OS name fields.
        /// </summary>
        [JsonPropertyName("traffic_type")]
        public string TrafficType { get; set; } = "windows";

        /// <summary>
        /// Unlike Channel and WebID, Global.Resolution is read directly with no .Value. It is
        /// captured at construction, so a display change afterwards does not reach an existing
        /// Header.
        /// </summary>
        [JsonPropertyName("resolution")]
        public string Resolution { get; set; } = Global.Resolution;

        /// <summary>
        /// System region from Global.SystemRegion. It is separate from AppRegion, which starts as
        /// "", and from Language, which comes from Config.AREA, so the three region and language
        /// keys can all hold different values.
        /// </summary>
        [JsonPropertyName("region")]
        public string Region { get; set; } = Global.SystemRegion;

        /// <summary>
        /// 桌宠语言国家代码
        /// </summary>
        [JsonPropertyName("language")]
        public string Language { get; set; } = Config.AREA;

        /// <summary>
        /// app-region 对应事件 header key app_region
        /// </summary>
        [JsonPropertyName("app_region")]
        public string AppRegion { get; set; } = "";

        /// <summary>
        /// app-language 对应事件 header key app_language
        /// </summary>
        [JsonPropertyName("app_language")]
        public string AppLanguage { get; set; } = Global.Language;

        /// <summary>
        /// 环境
        /// </summary>
        [JsonPropertyName("dev_env")]
        public string DevEnv { get; set; } = "";
    }

    /// <summary>
    /// One entry in VolcRequest.events. Every event in a request shares the same User and Header.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// Written as "event". The string values in VolcEvents are the names defined in this file.
        /// </summary>
        [JsonPropertyName("event")]
        public string EventName { get; set; }

        /// <summary>
        /// Declared as string, so "params" is written as a JSON string whose content is text, not
        /// as a nested object. An object such as the JObject from GenerateEventParams has to be
        /// turned into text before it fits here, and nothing in this file does that conversion.
        /// </summary>
        [JsonPropertyName("params")]
        public string Params { get; set; }

        /// <summary>
        /// Held as long, so millisecond counts beyond int.MaxValue fit. That limit, 2,147,483,647
        /// ms, is only about 24.8 days, while epoch-based millisecond values are around 1.7
        /// trillion. The value is written exactly as assigned, with no conversion.
        /// </summary>
        [JsonPropertyName("local_time_ms")]
        public long LocalTimeMs { get; set; }
    }
}

/// <summary>
/// 几个对火山的上报事件
/// </summary>
public class VolcEvents
{
    /// <summary>
    /// These five are const, so their values are compiled into any calling code. Being constants,
    /// they can also seed the AppCallbackUploadEvents set below without depending on the order of
    /// static initialization.
    /// </summary>
    public const string INSTALL = "install";
    public const string REINSTALL = "reinstall";
    public const string UPGRADE = "upgrade";
    /// <summary>
    /// The only camelCase value in the const group, and the exact string that sits in
    /// AppCallbackUploadEvents.
    /// </summary>
    public const string PRE_UNINSTALL_DISPLAY = "preUninstallDisplay";
    public const string UNINSTALL = "uninstall";

    /// <summary>
    /// Also const, but not included in AppCallbackUploadEvents.
    /// </summary>
    public const string SET_AUTORUN = "set_autorun";
    public const string CANCEL_AUTORUN = "cancel_autorun";

    /// <summary>
    /// From here on most names are plain static fields, not const or readonly. Any code can
    /// reassign them at runtime, and every later read then sees the new string.
    /// </summary>
    public static string START_UP = "StartUp";
    /// <summary>
    /// Lower snake case, while START_UP just above sends "StartUp" in Pascal case. Event names are
    /// plain strings, so letter case is part of the name.
    /// </summary>
    public static string App_BY_DAY_LAUNCH = "app_by_day_launch";
    /// <summary>
    /// The field name and its value are identical, as in the next line.
    /// </summary>
    public static string UserAppLaunchByDayInteractive = "UserAppLaunchByDayInteractive";
    public static string UserAppLaunchByDayBackground = "UserAppLaunchByDayBackground";
    public static string EXIT_APP = "Exit";
    public static string REGISTER = "register";
    public static string REGISTER_SUCCESS = "register_success";
    public static string REGISTER_FAILURE = "register_failure";
    public static string REGISTER_BEGIN = "register_begin";
    public static string REGISTER_CANCEL = "register_cancel";
    public static string REGISTER_CREATE_INVITATION = "register_create_invitation";
    public static string REGISTER_CREATE_INVITATION_SUCCEED = "register_create_invitation_succeed";
    public static string REGISTER_CREATE_INVITATION_FAILURE = "register_create_invitation_failure";
    public static string VERIFY_PAGE = "verify_page";
    public static string MAIN_INTERFACE_SHOW = "main_interface_show";
    public static string UPDATE_PAGE = "update_page";
    public static string LOGIN_DISPLAY_PAGE = "login_display_page";
    /// <summary>
    /// Sends "Login" with a capital letter, next to snake_case names such as "login_model". The
    /// exact string, including case, is what goes out as the event name.
    /// </summary>
    public static string LOGIN = "Login";
    public static string LOGIN_MODEL = "login_model";
    public static string LOGIN_CLOSE_PAGE = "login_close_page";
    public static string LOGIN_MINIMIZED_PAGE = "login_minimized_page";
    /// <summary>
    /// The LoginSuccess, LoginFailure, SteamLoginFailure and LoginOut values use Pascal case, like
    /// LOGIN.
    /// </summary>
    public static string LOGIN_SUCCESS = "LoginSuccess";
    public static string LOGIN_FAILURE = "LoginFailure";
    public static string STEAM_LOGIN_FAILURE = "SteamLoginFailure";
    public static string LOGIN_OUT = "LoginOut";
    public static string LOGIN_PIC_LOAD_ERROR = "login_pic_load_error";
    /// <summary>
    /// The identifier reads IFNO, but the value sent is "load_user_info_failure".
    /// </summary>
    public static string LOAD_USER_IFNO_FAILURE = "load_user_info_failure";
    /// <summary>
    /// The identifier is FWD, but the value sent is "forget_password".
    /// </summary>
    public static string FWD = "forget_password";
    public static string SEND_VCODE = "send_vcode";
    public static string SEND_VCODE_FAILURE = "send_vcode_failure";
    public static string SEND_VCODE_SUCCEED = "send_vcode_succeed";
    public static string SEND_VCODE_EMAIL = "send_vcode_email";
    public static string SEND_VCODE_EMAIL_FAILURE = "send_vcode_email_failure";
    public static string SEND_VCODE_EMAIL_SUCCEED = "send_vcode_email_succeed";
    public static string LOAD_UNREAD_STATUS_ERROR = "load_unread_status_error";
    public static string LOGIN_IN_TRIPARTITE_LOAD_FAILURE = "login_in_tripartite_load_failure";
    public static string LOGIN_IN_TRIPARTITE_LOAD_SUCCEED = "login_in_tripartite_load_succeed";
    public static string LOGIN_IN_TRIPARTITE_JUMP_REDIRECT = "login_in_tripartite_jump_redirect";
    public static string LOGIN_IN_TRIPARTITE_SUCCEED = "login_in_tripartite_succeed";
    public static string LOGIN_IN_TRIPARTITE_FAILURE = "login_in_tripartite_failure";
    public static string BUBBLE_POPUP_OPENED = "bubble_popup_opened";
    public static string BUBBLE_POPUP_CLICK_CONTENT = "bubble_popup_click_content";
    /// <summary>
    /// The identifier reads CLOCK, but the value sent is "bubble_popup_click_close".
    /// </summary>
    public static string BUBBLE_POPUP_CLOCK_CLOSE = "bubble_popup_click_close";
    public static string BUBBLE_POPUP_CLOSED = "bubble_popup_closed";
    /// <summary>
    /// Pascal-case field name with a snake_case value.
    /// </summary>
    public static string AudioFind = "audio_find";
    public static string AUDIO_LOAD = "audio_load";
    public static string AUDIO_INFOS_LOAD_FAILURE = "audio_infos_load_failure";
    public static string AUDIO_LOAD_FAILURE = "audio_load_failure";
    /// <summary>
    /// The identifier reads SUCESS, but the value is "audio_load_success". MODEL_LOAD_SUCESS
    /// follows the same pattern.
    /// </summary>
    public static string AUDIO_LOAD_SUCESS = "audio_load_success";
    public static string MODEL_LOAD = "model_load";
    public static string MODEL_LOAD_FAILURE = "model_load_failure";
    public static string MODEL_LOAD_SUCESS = "model_load_success";
    /// <summary>
    /// The value "ModelShow" is Pascal case, unlike the model_* names around it.
    /// </summary>
    public static string ModelShow = "ModelShow";
    public static string MODEL_CHANGE = "model_change";
    public static string MODEL_CHANGE_SUCCESS = "model_change_success";
    public static string MODEL_CHANGE_FAILURE = "model_change_failure";
    public static string MODEL_ID_UPDATE_FAILURE = "model_id_update_failure";
    public static string USE_CHARACTER_FAILURE = "use_character_failure";
    public static string TOUCH_HEAD = "touch_head";
    public static string TOUCH_BODY = "touch_body";
    /// <summary>
    /// The *_K fields send names ending in "_k". SCREEN_SHOT_K sends "screen_k", not a form of its
    /// own identifier.
    /// </summary>
    public static string VOICE_K = "voice_k";
    public static string SCREEN_SHOT_K = "screen_k";
    public static string SETTING_K = "setting_k";
    public static string STORE_K = "store_k";
    public static string CHARACTER_K = "character_k";
    public static string Task_K = "task_k";
    public static string IM_K = "im_k";
    /// <summary>
    /// The value is "charaterstore_page", spelled as written.
    /// </summary>
    public static string CHARATERSTORE_PAGE = "charaterstore_page";
    /// <summary>
    /// The value is "caht_page", not a form of the identifier. Search by this exact string when
    /// matching reports to code.
    /// </summary>
    public static string CHAT_PAGE = "caht_page";
    public static string SETTING_ACCOUNT_PAGE = "setting_account_page";
    public static string SETTING_COMMON_PAGE = "setting_common_page";
    public static string SETTING_CONTROL_PAGE = "setting_control_page";
    public static string SETTING_LANGUAGE_PAGE = "setting_language_page";
    public static string SETTING_PRIVACY_PAGE = "setting_privacy_page";
    public static string SETTING_VOICE_PAGE = "setting_voice_page";
    public static string FAQ_CONTECTUS_PAGE = "faq_contectus_page";
    public static string FAQ_FAQ_PAGE = "faq_faq_page";
    public static string FAQ_FEEDBACK_PAGE = "faq_feedback_page";
    public static string ACHIEVEMENT_PAGE = "achievement_page";
    public static string PAYMENT_PAGE_CLOSE = "payment_page_close";
    public static string GAMELIBRARY_PAGE = "gamelibrary_page";
    /// <summary>
    /// The value is "Activity_Page" in mixed case.
    /// </summary>
    public static string Activity_Page = "Activity_Page";
    /// <summary>
    /// The identifier says ARCHIVE, but the value sent is "cpmpendium_page".
    /// </summary>
    public static string ARCHIVE_PAGE = "cpmpendium_page";
    public static string BACKPACK_PAGE = "backpack_page";
    public static string PROPS_PAGE = "props_page";
    public static string SETTING_SCREENHOT_SWITCH = "setting_screenhot_switch";
    public static string SETTING_GENSHINMAPSEARCH_SWITCH = "setting_genshin_mapsearch_switch";
    public static string SETTING_GAMEACTIVEDIALOGUE_SWITCH = "setting_gameactivedialogue_switch";
    public static string SETTING_ACTIVECONVERSATION_SWITCH = "setting_activeconversation_switch";
    public static string SETTING_PRIVACY_MODE_SWITCH = "setting_privacy_mode_switch";
    public static string BUTTON_PAY_CLICK = "button_pay_click";
    /// <summary>
    /// The value "ShowPaymentError" is Pascal case, while ShowGetCoinsError just below sends the
    /// mixed form "show_getCoins_error".
    /// </summary>
    public static string ShowPaymentError = "ShowPaymentError";
    public static string ShowGetCoinsError = "show_getCoins_error";
    public static string PAYMENT_PAGE = "payment_page";
    public static string GetCoins_Page = "GetCoins_Page";
    public static string ClickAddCoinsBtn = "Click_Add_Coins_Btn";
    public static string ClickAddDiamondsBtn = "Click_Add_Diamonds_Btn";
    public static string GetCoins_Page_Btn_Click = "GetCoins_Page_Btn_Click";
    /// <summary>
    /// The field name and its value are both "conis_recharge_dialog_show", spelled as written.
    /// </summary>
    public static string conis_recharge_dialog_show = "conis_recharge_dialog_show";
    public static string coins_recharge_buy = "coins_recharge_buy";
    /// <summary>
    /// The only static readonly in this run of fields, so unlike its neighbours it can't be
    /// reassigned after the type is initialized.
    /// </summary>
    public static readonly string Pass_Page_Open = "Pass_Page_Open";
    /// <summary>
    /// The recording names use short suffixes: "record_start_f" for failure and "record_start_s"
    /// for success.
    /// </summary>
    public static string RECORD_START_FAILURE = "record_start_f";
    public static string RECORD_START_SUCCESS = "record_start_s";
    public static string RECORD_START = "record_start";
    /// <summary>
    /// Failure is again shortened to "_f" in the value.
    /// </summary>
    public static string RECORD_END_FAILURE = "record_end_f";
    public static string RECORD_END = "record_end";
    public static string RECORD_END_WAIT = "record_end_wait";
    public static string RECORD_TO_WAVE = "record_to_wave";
    /// <summary>
    /// This value and ABANDONED_WAVE_FILE_RECORDING start with "abndoned", spelled as written.
    /// </summary>
    public static string ABANDONED_WAVE_FILE_RECORD_START = "abndoned_wave_file_record_start";
    public static string ABANDONED_WAVE_FILE_RECORDING = "abndoned_wave_file_recording";
    public static string SEND_MSG = "send_msg";
    public static string SEND_MSG_FAILURE = "send_msg_failure";
    /// <summary>
    /// The identifier says MESSAGE, but the value uses "msg".
    /// </summary>
    public static string SEND_MESSAGE_END = "send_msg_end";
    public static string CHAT_GRPC_DISCONNECT = "chat_grpc_disconnect";
    public static string SENCE_GRPC_DISCONNECT = "sence_grpc_disconnect";
    public static string CV_GRPC_DISCONNECT = "cv_grpc_disconnect";
    /// <summary>
    /// The value "recive_msg" is spelled as written, and MSG_RECIVE_TO_FILE_FAILURE uses the same
    /// spelling.
    /// </summary>
    public static string RECIVE_MSG = "recive_msg";
    public static string AUDIO_PLAY_FAILURE = "audio_play_failure";
    public static string AUDIO_PLAY_START = "audio_play_start";
    public static string AUDIO_PLAY_END = "audio_play_end";
    public static string AUDIO_PLAY_CANCEL = "audio_play_cancel";
    public static string QUEUE_FOREACH_END = "queue_foreach_end";
    public static string WAIT_OUT_TIME = "wait_out_time";
    public static string MSG_RECIVE_TO_FILE_FAILURE = "msg_recive_to_file_failure";
    /// <summary>
    /// The value is "response_text_but_shuld_be_voice", which reads differently from the
    /// identifier.
    /// </summary>
    public static string MSG_SHOULDBEVOICE_BUTISTEXT = "response_text_but_shuld_be_voice";
    /// <summary>
    /// The value is "api_service_error", not "api_error".
    /// </summary>
    public static string API_ERROR = "api_service_error";

    /// <summary>
    /// Holds exactly the five const lifecycle names above. It uses the default string comparer, so
    /// lookups are ordinal and case-sensitive: "Install" is not a member. The field is readonly,
    /// but the HashSet itself can still be changed with Add or Remove.
    /// </summary>
    public static readonly HashSet<string> AppCallbackUploadEvents = new() { INSTALL, REINSTALL, UPGRADE, PRE_UNINSTALL_DISPLAY, UNINSTALL };

    /// <summary>
    /// 顺起专用事件，格式框定
    /// </summary>
    internal static readonly string PROCESS_LIST = "pr_ls";

    /// <summary>
    /// 安装事件
    /// </summary>
    public static string FINISHINSTALL = "finish_install";

    /// <summary>
    /// 开启自动启动
    /// </summary>
    public static string AUTO_START = "auto_start";

    /// <summary>
    /// 开启快捷方式
    /// </summary>
    public static string CREATE_DESKTOP_SHORTCUT = "create_desktop_shortcut";

    /// <summary>
    /// 图片加载失败
    /// </summary>
    public static string E_LOAD_PIC_TALK = "error_load_pic_when_talk";

    /// <summary>
    /// 视觉时候的图片加载失败
    /// </summary>
    public static string E_LOAD_PIC_CV = "error_load_pic_when_cv";


    /// <summary>
    /// 进入游戏事件
    /// </summary>
    public static string ENTER_GAME = "enter_game";

    /// <summary>
    /// 退出游戏事件
    /// </summary>
    public static string EXIT_GAME = "exit_game";

    /// <summary>
    /// 安装应用事件
    /// </summary>
    public static string install_app = "install_app";

    /// <summary>
    /// 读取配置出错
    /// </summary>
    public static string READ_CONFIG_ERROR = "read_config_error";

    /// <summary>
    /// 保存配置出错
    /// </summary>
    public static string SAVE_CONFIG_ERROR = "save_config_error";

    /// <summary>
    /// 记录webview安装失败
    /// </summary>
    public static string WEBVIEW2_ERROR = "webview2_error";

    /// <summary>
    /// 记录下载用户上传的音乐
    /// </summary>
    public static string DOWNLOID_MUSIC = "download_music";
    /// <summary>
    /// Together with DOWNLOID_MUSIC and the failure name below, this forms a start/success/failure
    /// triple. The identifiers read DOWNLOID, while the values say "download".
    /// </summary>
    public static string DOWNLOID_MUSIC_SUCCESS = "download_music_success";
    /// <summary>
    /// Failure counterpart of DOWNLOID_MUSIC_SUCCESS.
    /// </summary>
    public static string DOWNLOID_MUSIC_FAILURE = "download_music_failure";

    /// <summary>
    /// 播放音乐过程中放不出来
    /// </summary>
    public static string PLAY_MUSIC_EXITED = "play_music_exited";

    /// <summary>
    /// 上报面板数值加载成功
    /// </summary>
    public static string PANELVALUE_LOADED_ELECTRICITY_SUCCEED = "loaded_panelvalue_succeed";

    /// <summary>
    /// 上报面板数值加载失败
    /// </summary>
    public static string PANELVALUE_LOADED_ELECTRICITY_FAILED = "loaded_panelvalue_failed";
    /// <summary>
    /// Uses the prefix "panel_loaded_", while the two fields above it send "loaded_panelvalue_*".
    /// </summary>
    public static string PANELVALUE_LOADED_INTIMACY_FAILED = "panel_loaded_intimacy_failed";

    /// <summary>
    /// 任务webscoket接受消息
    /// </summary>
    public static string TASK_WEBSOCKET_RECEPTION_MESSAGE = "task_websocket_reception_message";

    /// <summary>
    /// IM json序列化失败
    /// </summary>
    public static string IM_JSON_DESERIALISATION = "IM_Json_Deserialisation";

    /// <summary>
    /// windows气泡通知show
    /// </summary>
    public static string NOTIFICATION_SHOW = "notification_show";

    /// <summary>
    /// 上报钻石变化
    /// </summary>
    public static string ChangeDiamonds = "ChangeDiamonds";

    /// <summary>
    /// 更新钻石余额失败
    /// </summary>
    public static string Update_Diamonds_failed = "update_diamonds_failed";

    /// <summary>
    /// 宠物金币更新成功
    /// </summary>
    public static string UPDATE_COINS_SUCCEED = "update_coins_succeed";

    /// <summary>
    /// 金币更新失败
    /// </summary>
    public static string UPDATE_COINS_FAILED = "update_coins_failed";

    /// <summary>
    /// 电量更新成功
    /// </summary>
    public static string UPDATE_ELECTRICITY_SUCCEED = "update_electricity_succeed";

    /// <summary>
    /// 电量更新失败
    /// </summary>
    public static string UPDATE_ELECTRICITY_FAILED = "update_electricity_failed";

    /// <summary>
    /// 亲密度更新成功
    /// </summary>
    public static string UPDATE_INTIMACY_SUCCEED = "update_intimacy_succeed";

    /// <summary>
    /// 亲密度更新失败
    /// </summary>
    public static string UPDATE_INTIMACY_FAILED = "update_intimacy_failed";

    /// <summary>
    /// 任务助手点击关闭的事件
    /// </summary>
    public static string TASK_NOTIFICATION_CLOSE = "task_notification_close";

    /// <summary>
    /// 气泡框显示
    /// </summary>
    public static string TASK_NOTIFICATION_VACANTAREA = "task_notification_vacantarea";

    /// <summary>
    /// 关联的任务被完成动作
    /// </summary>
    public static string TASK_NOTIFICATION_GETCOINS = "task_notification_getcoins";

    /// <summary>
    /// 领取金币成功
    /// </summary>
    public static string TASK_NOTIFICATION_GETCOINS_SUCCEED = "task_notification_getcoins_succeed";

    /// <summary>
    /// 领取金币失败
    /// </summary>
    public static string TASK_NOTIFICATION_GETCOINS_FAILURE = "task_notification_getcoins_failure";

    /// <summary>
    /// JSON parse failure in the same task_notification_* family as the names above it.
    /// </summary>
    public static string TASK_NOTIFICATION_JSONPARSE_FAILURE = "task_notification_jsonparse_failure";

    /// <summary>
    /// 跳转任务页签错误
    /// </summary>
    public static string TASK_REPORT_TO_TASKPAGE_ERROR = "task_report_to_taskpage_error";

    /// <summary>
    /// 跳转图鉴页签报错
    /// </summary>
    public static string REPORT_TO_ARCHIVE_ERROR = "report_to_archive_error";

    /// <summary>
    /// 跳转充值页签报错
    /// </summary>
    public static string REPORT_TO_PAYMENT_ERROR = "report_to_payment_error";

    /// <summary>
    /// 跳转FAQ页签报错
    /// </summary>
    public static string REPORT_TO_FAQ_ERROR = "report_to_faq_error";

    /// <summary>
    /// 跳转IM页签报错
    /// </summary>
    public static string REPORT_TO_IM_ERROR = "report_to_im_error";

    /// <summary>
    /// 跳转活动邮件错误
    /// </summary>
    public static string REPORT_TO_ACTIVITYEMAIL_ERROR = "report_to_activityemail_page";

    /// <summary>
    /// 跳转玩家社区错误
    /// </summary>
    public static string REPORT_TO_UGC_ERROR = "report_to_ugc_error";

    /// <summary>
    /// 跳转通行证截面错误
    /// </summary>
    public static string REPORT_TO_PASS_ERROR =  "report_to_pass_error";

    /// <summary>
    /// The value carries no _error suffix, unlike the report_to_*_error names above it.
    /// </summary>
    public static string REPORT_TO_ACTIVITYPAGE = "report_to_activitypage";

    /// <summary>
    /// A snake_case failure name for the same report_to_* group.
    /// </summary>
    public static string REPORT_TO_SERVER_SIDE_FAILURE = "report_to_server_side_failure";

    /// <summary>
    /// 响应桌宠端主动触发的行为
    /// </summary>
    public static string REPORT_USER_TOUCH_ACTION = "report_user_touch_action";

    /// <summary>
    /// 任务完成
    /// </summary>
    public static string Task_Finish = "Task_Finish";

    /// <summary>
    /// 获取任务列表失败
    /// </summary>
    public static string TASK_LISTREQUEST_ERROE = "task_listrequest_error";

    /// <summary>
    /// gif文件名解析错误
    /// </summary>
    public static string GIF_INFO_FAILURE = "gif_info_failure";

    /// <summary>
    /// gif显示错误
    /// </summary>
    public static string GIF_DISPLAY_ERROR = "gif_display_error";

    /// <summary>
    /// gif文件删除失败
    /// </summary>
    public static string GIF_FILE_DELETE_FAILURE = "gif_file_delete_failure";

    /// <summary>
    /// gif加载失败
    /// </summary>
    public static string GIF_LOAD_FAILURE = "gif_load_failure";

    /// <summary>
    /// 换装切换失败
    /// </summary>
    public static string GIF_CHANGE_FAILURE = "gif_change_failure";

    /// <summary>
    /// 更新下载
    /// </summary>
    public static string DOWNLOAD = "download";

    /// <summary>
    /// 下载失败
    /// </summary>
    public static string DOWNLOAD_FAILURE = "download_failure";

    /// <summary>
    /// 下载页面加载
    /// </summary>
    public static string UPGRADE_PAGE_LOAD = "upgrade_page_load";

    /// <summary>
    /// 升级页面关闭
    /// </summary>
    public static string UPGRADE_CLOSED = "upgrade_closed";

    /// <summary>
    /// 升级页面下载
    /// </summary>
    public static string UPGRADE_PAGE_DOWNLOAD_SUCCEED = "upgrade_page_download_succeed";

    /// <summary>
    /// 升级出错
    /// </summary>
    public static string UPGRADE_ERROR = "upgrade_error";

    /// <summary>
    /// 点点击升级按钮
    /// </summary>
    public static string UPGRADE_CLICK_MAIN_BUTTON = "upgrade_click_main_button";

    /// <summary>
    /// 点击了升级Link
    /// </summary>
    public static string UPGRADE_CLICK_URI_Link = "upgrade_click_uri_link";

    /// <summary>
    /// 自动升级
    /// </summary>
    public static string UPGRADE_SLIENCE = "upgrade_slience";

    /// <summary>
    /// 接收到角色信息
    /// </summary>
    public static string NEW_CHARACTER_INFO_RECEIVE = "new_character_info_receive";

    /// <summary>
    /// Part of the new_character_* family, sitting between the receive event and the popup events.
    /// </summary>
    public static string NEW_CHARACTER_INFO_USE = "new_character_info_use";

    /// <summary>
    /// 弹窗显示
    /// </summary>
    public static string NEW_CHARACTER_SHOW_SUCCEED = "new_character_show_succeed";

    /// <summary>
    /// 立即使用角色
    /// </summary>
    public static string NEW_CHARACTER_USING_NOW = "new_character_using_now";

    /// <summary>
    /// 立即使用角色报错
    /// </summary>
    public static string NEW_CHARACTER_USING_NOW_FAILURE = "new_character_using_now_failure";

    /// <summary>
    /// 弹窗关闭
    /// </summary>
    public static string NEW_CHARACTER_CLOSE = "new_character_close";

    /// <summary>
    /// 升级-获取上传到TOS的key值
    /// </summary>
    public static readonly string GET_TOS_KEY = "get_tos_key";

    /// <summary>
    /// TOS访问失败
    /// </summary>
    public static readonly string TOS_FAILURE = "tos_failure";

    /// <summary>
    /// 解压异常
    /// </summary>
    internal static readonly string UNZIP_ERROR = "unzip_error";

    /// <summary>
    /// static readonly, so it is fixed once the type is initialized. This value and
    /// GetObject_CostTime are Pascal-case names with an underscore.
    /// </summary>
    public static readonly string PutObject_CostTime = "PutObject_CostTime";

    /// <summary>
    /// Pairs with PutObject_CostTime.
    /// </summary>
    public static readonly string GetObject_CostTime = "GetObject_CostTime";

    /// <summary>
    /// 游戏库-游戏库展示
    /// </summary>
    public static string GAME_LIBRARY_OPEN = "game_library_open";

    /// <summary>
    /// 游戏库-启动游戏失败
    /// </summary>
    public static string GAME_LIBRARY_OPEN_GAME_FAILURE = "game_library_open_game_failure";

    /// <summary>
    /// 游戏库-启动游戏成功
    /// </summary>
    public static string GAME_LIBRARY_OPEN_GAME_SUCCEED = "game_library_open_game_succeed";

    /// <summary>
    /// 游戏库-读取本地游戏数据失败
    /// </summary>
    public static string GAME_LIBRARY_READ_LOCAL_DATABASE_FAILURE = "game_library_read_local_database_failure";

    /// <summary>
    /// 游戏库-数据插入本地数据库
    /// </summary>
    public static string GAME_LIBRARY_INSERT_LOCAL_DATABASE_SUCCEED = "game_library_insert_local_database_succeed";

    /// <summary>
    /// 游戏库-增加游戏文件夹
    /// </summary>
    public static string GAME_LIBRARY_ADD_FILE = "game_library_add_file";

    /// <summary>
    /// 游戏库-文件加载失败
    /// </summary>
    public static string GAME_LIBRARY_GET_FILEPATH_FAILURE = "game_library_get_filepath_failure";

    /// <summary>
    /// 批量下载过程中异常
    /// </summary>
    public static string AUTO_DOWNLOAD_PACKAGE_ERROR = "auto_download_package_error";

    /// <summary>
    /// 新闻_游戏详情-游戏详情展示
    /// </summary>
    public static string Site_SHOW_REPORT = "Site_show_report";

    /// <summary>
    /// 游戏库-游戏详情展示异常
    /// </summary>
    public static string Site_SHOW_REPORT_ERROR = "Site_show_report_error";

    /// <summary>
    /// 游戏详情-数据获取失败
    /// </summary>
    public static string Site_GETDATAA_FAILURE = "Site_getdata_failure";

    /// <summary>
    /// 新闻_游戏详情-游戏详情页面展示
    /// </summary>
    public static string Site_SHOW = "Site_show";

    /// <summary>
    /// 支付异常错误码上报
    /// </summary>
    public static string Notification_GetGlobalPayInfo_Error = "Notification_GetGlobalPayInfo_Error";

    /// <summary>
    /// 活动-游戏详情-游戏详情展示
    /// </summary>
    public static string ACTIVITY_SHOW_REPORT = "activity_show_report";

    /// <summary>
    /// 活动-游戏详情-游戏详情展示异常
    /// </summary>
    public static string ACTIVITY_SHOW_REPORT_ERROR = "activity_show_report_error";

    /// <summary>
    /// 活动-游戏详情-数据获取失败
    /// </summary>
    public static string Notification_GETDATAA_FAILURE = "notification_getdata_failure";

    /// <summary>
    /// 活动-游戏详情-游戏详情页面展示
    /// </summary>
    public static string ACTIVITY_SHOW = "activity_show";

    /// <summary>
    /// 活动-邮件领取纹瓣
    /// </summary>
    public static string Activity_Receive_Btn = "activity_receive_btn";

    /// <summary>
    /// 活动-邮件领取纹瓣成功
    /// </summary>
    public static string Activity_Receive_Btn_Success = "activity_receive_btn_success";

    /// <summary>
    /// 活动-邮件领取纹瓣失败
    /// </summary>
    public static string Activity_Receive_Btn_Fail = "activity_receive_btn_fail";

    /// <summary>
    /// 活动-对活动详情的操作总和
    /// </summary>
    public static string ActivityEvent = "activity_event";

    /// <summary>
    /// 对游戏详情的操作总和
    /// </summary>
    public static string SiteEvent = "site_event";

    /// <summary>
    /// 启屏-点击活动详情
    /// </summary>
    public static string COLDSTART_ACTIVITYDETAIL_SHOW = "coldstart_activitydetail_show";

    /// <summary>
    /// 启屏-点击关闭活动详情页面
    /// </summary>
    public static string COLDSTART_ACTIVITYDETAIL_CLOSE = "coldstart_activitydetail_close";

    /// <summary>
    /// 启屏-关闭窗口
    /// </summary>
    public static string COLDSTART_CLOSE = "coldstart_close";

    /// <summary>
    /// 启屏打开活动详情报错
    /// </summary>
    public static string COLDSTART_DETAIL_LOAD_FAILURE = "coldstart_detail_load_failure";

    /// <summary>
    /// 打开UGC详情
    /// </summary>
    public static string OPEN_UGC_DETAIL = "open_UGC_detail";

    /// <summary>
    /// 打开游戏详情
    /// </summary>
    public static string OPEN_GAME_DETAIL = "open_game_detail";

    /// <summary>
    /// 打开活动付费链接
    /// </summary>
    public static string OPEN_ACTIVITY_PAYMENT = "open_activity_payment";

    /// <summary>
    /// 活动-点击购买icon
    /// </summary>
    public static string Activity_Click_Buy_Button = "activity_click_buy_btn";

    /// <summary>
    /// 游戏库-邮件Tab-邮件点击
    /// </summary>
    public static string MAIL_CLICK_BTN = "mail_click_btn";

    /// <summary>
    /// 打开商品展架详情链接
    /// </summary>
    public static string OPEN_PROPITEM = "open_propitem";

    /// <summary>
    /// 打开故事链接
    /// </summary>
    public static string OPEN_STORY = "open_story";

    /// <summary>
    /// 打开角色cv链接
    /// </summary>
    public static string OPEN_CHARACTER_STORY = "open_character_story";

    /// <summary>
    /// 打开活动详情链接
    /// </summary>
    public static string OPEN_ACTIVITY_PAGE = "open_activity_page";

    /// <summary>
    /// 打开网页链接
    /// </summary>
    public static string OPEN_WEB_URL = "open_web_url";

    /// <summary>
    /// 打开UGC内的故事窗口
    /// </summary>
    public static string OPEN_STORY_WINDOW = "open_story_window";

    /// <summary>
    /// 打开通用截面活动窗口
    /// </summary>
    public static string OPEN_PASS_PAGE = "open_pass_page";

    /// <summary>
    /// 打开限量礼包
    /// </summary>
    public static string OPEN_GET_LIMITS_PACKAGE = "open_get_limits_package";

    /// <summary>
    /// 活动邮件页面-展示
    /// </summary>
    public static string ACTIVITY_EMAIL_SHOW = "activity_email_show";

    /// <summary>
    /// 活动邮件页面-关闭
    /// </summary>
    public static string ACTIVITY_EMAIL_CLOSE = "activity_email_close";

    /// <summary>
    /// 活动内购页面-关闭
    /// </summary>
    public static string ACTIVITY_PAYMENT_CLOSE = "activity_payment_close";

    /// <summary>
    /// 活动内购页面-关闭异常上报
    /// </summary>
    public static string ACTIVITY_PAYMENT_CLOSE_ERROR = "activity_payment_close_error";

    /// <summary>
    /// 活动内购成功页面-展示
    /// </summary>
    public static string ACTIVITY_PAYSUCCEED_SHOW = "activity_paysucceed_show";

    /// <summary>
    /// 活动内购成功页面-关闭
    /// </summary>
    public static string ACTIVITY_PAYSUCCEED_CLOSE = "activity_paysucceed_close";

    /// <summary>
    /// 游戏助手-打开
    /// </summary>
    public static string GAME_ASSISTANT_OPEN = "game_assistant_window_open";

    /// <summary>
    /// 游戏助手-关闭
    /// </summary>
    public static string GAME_ASSISTANT_CLOSE = "game_assistant_window_close";

    /// <summary>
    /// 打开通行证付费链接
    /// </summary>
    public static string OPEN_PASS_PAYMENT = "open_pass_payment";

    /// <summary>
    /// 充值成功事件（通用）
    /// </summary>
    public static string PAYMENT_RECHARGE_SUCCESS = "payment_recharge_success";

    /// <summary>
    /// The control-panel navigation names are static readonly and all share the prefix
    /// "control_panel_nav_".
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_UGC = "control_panel_nav_ugc";
    public static readonly string CONTROL_PANEL_NAV_GAME_LIB = "control_panel_nav_game_lib";
    public static readonly string CONTROL_PANEL_NAV_SHOPPING = "control_panel_nav_shopping";
    public static readonly string CONTROL_PANEL_NAV_BACKPACK = "control_panel_nav_backpack";
    /// <summary>
    /// Sends "control_panel_nav_im".
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_IM = "control_panel_nav_im";
    public static readonly string CONTROL_PANEL_NAV_TASK = "control_panel_nav_task";
    public static readonly string CONTROL_PANEL_NAV_SET = "control_panel_nav_set";
    /// <summary>
    /// The set_* entries extend "control_panel_nav_set_" with a sub-page name.
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_SET_CONTROL = "control_panel_nav_set_control";
    public static readonly string CONTROL_PANEL_NAV_SET_ACCOUNT = "control_panel_nav_set_account";
    /// <summary>
    /// Uses "universal" for this settings page, where SETTING_COMMON_PAGE sends
    /// "setting_common_page".
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_SET_UNIVERSAL = "control_panel_nav_set_universal";
    public static readonly string CONTROL_PANEL_NAV_SET_SOUND = "control_panel_nav_set_sound";
    public static readonly string CONTROL_PANEL_NAV_SET_LANGUAGE = "control_panel_nav_set_language";
    public static readonly string CONTROL_PANEL_NAV_SET_PRIVACY = "control_panel_nav_set_privacy";
    public static readonly string CONTROL_PANEL_NAV_SET_FAQ = "control_panel_nav_set_faq";
    /// <summary>
    /// The identifier ends in FEEDBACK, but the value ends in "problem_feedback".
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_SET_FEEDBACK = "control_panel_nav_set_problem_feedback";
    /// <summary>
    /// The value ends in "contectus", spelled as written.
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_SET_CONTECT_US = "control_panel_nav_set_contectus";
    /// <summary>
    /// Sends "control_panel_nav_pass".
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_PASS = "control_panel_nav_pass";
    /// <summary>
    /// The last entry of the control-panel group.
    /// </summary>
    public static readonly string CONTROL_PANEL_NAV_MEMBERSHIP = "control_panel_nav_membership";


    /// <summary>
    /// （陪玩级）商城页面-商品列表页面展示
    /// </summary>
    public static readonly string Goods_List_Page_Load = "goods_list_page_load";

    /// <summary>
    /// （陪玩级）商城页面-获取商品列表信息解析异常
    /// </summary>
    public static readonly string Goods_Info_Parse_Failure = "goods_info_parse_failure";

    /// <summary>
    /// （陪玩级）商城页面-商品列表页面关闭
    /// </summary>
    public static readonly string Goods_List_Page_Close = "goods_list_page_close";

    /// <summary>
    /// （陪玩级）AI界面-角色商店详情页面展示
    /// </summary>
    public static readonly string Get_Character_Page_Load = "get_character_page_load";

    /// <summary>
    /// （陪玩级）AI界面-角色商店详情页面点击下载
    /// </summary>
    public static readonly string Download_APP = "download_app";

    /// <summary>
    /// （陪玩级）角色购买打开弹窗
    /// </summary>
    public static readonly string Character_Purchase_Load = "character_purchase_load";

    /// <summary>
    /// （陪玩级）角色购买点击取消
    /// </summary>
    public static readonly string Character_Purchase_Cancel = "character_purchase_cancel";

    /// <summary>
    /// （陪玩级）角色购买点击购买
    /// </summary>
    public static readonly string Character_Purchase_Buy = "character_purchase_buy";

    /// <summary>
    /// （陪玩级）角色购买-购买失败
    /// </summary>
    public static readonly string Character_Purchase_Buy_Failure = "character_purchase_buy_failure";

    /// <summary>
    /// （陪玩级）角色购买-余额不足
    /// </summary>
    public static readonly string Character_Purchase_Balance_Insufficient = "character_purchase_balance_insufficient";

    /// <summary>
    /// （陪玩级）角色购买关闭
    /// </summary>
    public static readonly string Character_Purchase_Close = "character_purchase_close";

    /// <summary>
    /// （陪玩级）余额不足-弹窗展示
    /// </summary>
    public static readonly string Balance_Insufficient_Load = "balance_insufficient_load";

    /// <summary>
    /// （陪玩级）余额不足-跳转任务页面
    /// </summary>
    public static readonly string Balance_Insufficient_To_Task = "balance_insufficient_to_task";

    /// <summary>
    /// （陪玩级）余额不足-点击取消（左上角X））
    /// </summary>
    public static readonly string Balance_Insufficient_Cancel = "balance_insufficient_cancel";

    /// <summary>
    /// （陪玩级）余额不足-点击充值（右下角充值按钮）
    /// </summary>
    public static readonly string Balance_Insufficient_Recharge = "balance_insufficient_recharge";

    /// <summary>
    /// （陪玩级）余额不足-点击关闭
    /// </summary>
    public static readonly string Balance_Insufficient_Close = "balance_insufficient_close";

    /// <summary>
    /// webview销毁失败
    /// </summary>
    public static readonly string WebView_DESTROY_FALIURE = "webview_destroy_failure";

    /// <summary>
    /// 记录了自动安装WebView 2的过程
    /// </summary>
    public static readonly string WEBVIEW2_AUTO_INSTALL = "webview2_auto_install";

    /// <summary>
    /// 推广页加载
    /// </summary>
    public static readonly string Promote_Page_Load = "promote_page_load";

    /// <summary>
    /// 推广页关闭
    /// </summary>
    public static readonly string Promote_Page_Close = "promote_page_close";

    /// <summary>
    /// QR.code页面加载
    /// </summary>
    public static readonly string QRCode_Page_Load = "QRcode_page_load";

    /// <summary>
    /// QR.code页面关闭
    /// </summary>
    public static readonly string QRCode_Page_Close = "QRcode_page_close";

    /// <summary>
    /// 设置桌宠时间异常
    /// </summary>
    public static readonly string SetDateError = "set_date_error";

    /// <summary>
    /// 设置桌宠用户名异常
    /// </summary>
    public static readonly string SetUserNameError = "set_username_error";

    /// <summary>
    /// 主窗口右下角提示政策文本框长时间不消失
    /// </summary>
    public static readonly string MainWndToastBarNoDisappear = "main_wnd_toastbar_not_disappear";

    /// <summary>
    /// 本地时间偏差过大
    /// </summary>
    public static readonly string LocalTimeIncorrect = "local_time_incorrect";

    /// <summary>
    /// UI线程卡死状态变化
    /// </summary>
    public static readonly string UIThreadHangChange = "ui_thread_hang_change";

    /// <summary>
    /// lz的异常
    /// </summary>
    public static readonly string LzException = "gardelor_exception";

    /// <summary>
    /// lz的顺起
    /// </summary>
    public static readonly string LzStartup = "gardelor_startup";

    /// <summary>
    /// lz的常规事件
    /// </summary>
    public static readonly string LzCommon = "lz_common";

    /// <summary>
    /// xy的异常
    /// </summary>
    public static readonly string XyException = "sydavik_exception";
    /// <summary>
    /// xy的顺起
    /// </summary>
    public static readonly string XyStartup = "sydavik_startup";
    /// <summary>
    /// xy的顺起的常规事件
    /// </summary>
    public static readonly string XyCommon = "sydavik_common";
    /// <summary>
    /// clickfirsttab
    /// </summary>
    public static string ClickFirstTab = "ClickFirstTab";
}

/// <summary>
/// 拼接火山事件的补充参数
/// </summary>
public class VolcEventParam
{
    /// <summary>
    /// 生成一个带参数的对象
    /// </summary>
    public static JObject? GenerateEventParams()
    {
        // Each call returns a new, empty JObject, so callers can add properties without affecting
        // one another. The return type allows null, but this body never returns null.
        return new JObject();
    }
}
