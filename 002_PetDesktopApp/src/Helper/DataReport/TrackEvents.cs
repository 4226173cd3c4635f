/*
 * Names of the tracking events as string constants, grouped by feature area with short notes.
 * Apart from ApiError, each value matches its member name, so a renamed member needs its string
 * renamed too.
 */
namespace PetDesktopApp.Helper.DataReport
{
    public class TrackEvents
    {

        /// <summary>
        /// These first seven are plain public static fields, not const or readonly: any code can
        /// reassign them at run time, and they cannot serve as switch case labels or attribute
        /// arguments the way the const names below can.
        /// </summary>
        public  static string ApiError = "ApiServiceError";
        public static string Webview2Error = "Webview2Error";
        public static string DownloadFailure = "DownloadFailure";
        public static string Webview2DestroyFailure = "Webview2DestroyFailure";
        public static string Webview2AutoInstall = "Webview2AutoInstall";
        public static string LocalTimeIncorrect = "LocalTimeIncorrect";
        // 埋点卡死问题
        public static string UiThreadHangChange = "UiThreadHangChange";

        // 启动
        public const string AppStart = "AppStart";
        // 今天是否第一次启动
        public const string AppLaunchByDay = "AppLaunchByDay";
        // 用户今天第一次启动
        public const string UserAppLaunchByDayInteractive = "UserAppLaunchByDayInteractive";
        // 用户今天后台启动
        public const string UserAppLaunchByDayBackground = "UserAppLaunchByDayBackground";

        // 关闭
        public const string AppEnd = "AppEnd";

        // 新手运营引导页曝光
        public const string NewGuideExposure = "NewGuideExposure";
        /// <summary>
        /// Click counterpart of NewGuideExposure above.
        /// </summary>
        public const string NewGuideClick = "NewGuideClick";

        // ========== 登录相关 ========== //
        // 登录页曝光
        public const string ExposureLoginPage = "ExposureLoginPage";
        // 发起登录结果
        public const string ResultLogin = "ResultLogin";
        // 登录成功
        public const string LoginSuccess = "LoginSuccess";
        // “登录”按钮点击
        public const string ClickLoginPop = "ClickLoginPop";

        // 点击托盘“主界面”一级Tab导航
        public const string ClickFirstTab = "ClickFirstTab";

        // ========== 车:窗口:聊天 ========== //
        public const string ModelShow = "ModelShow";
        /// <summary>
        /// Failure counterpart of ModelShow; MessageSendResult and MessageSendSuccess below are
        /// separate event names, so reporting one does not imply the other.
        /// </summary>
        public const string ModelShowError = "ModelShowError";
        public const string MessageSend = "MessageSend";
        public const string MessageSendResult = "MessageSendResult";
        public const string MessageSendSuccess = "MessageSendSuccess";

        // ========== 萝卜头 ========== //
        // 壁纸引擎启动
        public const string LzStartup = "LzStartup";
        // 曝光萝卜登录入口
        public const string LzExposureLzLogin = "LzExposureLzLogin";
        // 萝卜头登录结果
        public const string LzLoginResult = "LzLoginResult";
        // 取消唤醒结果
        public const string LzCancelWakeResult = "LzCancelWakeResult";
        /// <summary>
        /// Exception event for the same feature group as LzStartup.
        /// </summary>
        public const string LzException = "LzException";
        // 登录弹窗登录按钮点击
        public const string LzClickLoginPop = "LzClickLoginPop";

        // ========== 厢宇 ========== //
        // 曝光的登录入口
        public const string XyExposureXyLogin = "XyExposureXyLogin";
        // 支付结果
        public const string PaymentResult = "PaymentResult";

        // ========== 汽修厂 ========== //
        // 曝光的拉消息入口红点通知
        public const string NotifyExposure = "NotifyExposure";
        // 领取按钮点击
        public const string ClaimButtonClick = "ClaimButtonClick";
        // 领取结果
        public const string ClaimResult = "ClaimResult";
        // 运营小窗曝光
        public const string OperationMessageExposure = "OperationMessageExposure";

        // 游戏启动器
        public const string GameStartResult = "GameStartResult";
        /// <summary>
        /// Success counterpart of GameStartResult above.
        /// </summary>
        public const string GameStartSuccess = "GameStartSuccess";
    }
}
