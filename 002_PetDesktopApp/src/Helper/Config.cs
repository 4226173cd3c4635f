/*
 * Holds the application's fixed settings as static readonly fields: local folder names, timing
 * values, the region and product channel, and the service endpoints. The values are set once
 * during static initialization and read elsewhere; CommonHelper, for example, checks AREA before
 * rewriting a failed download url. The nested Screenshot class groups the screen-capture settings.
 */
using System;

namespace PetDesktopApp.Helper
{
    public class Config
    {
        /// <summary>
        /// Every member is static, so instances carry no state.
        /// </summary>
        public Config() { }

        //视频保存的文件夹
        public static readonly string RECORED_VIDEO_DIR = "records";

        //接受视频保存的文件夹
        public static readonly string RECIVED_VIDEO_DIR = "receives";

        /// <summary>
        /// the model directory
        /// </summary>
        public static readonly string MODEL_DIR = "models";
        public static readonly string MUSIC_DIR = "music";

        public static readonly string GIF_DIR = "gif";

        public static readonly int SEND_SENCE_DURATION = 30000;

        public static readonly int SEND_GAME_INFO_DURATION = 1000;

        public static readonly int FOCUS_ANALYSIS_DURATION = 5000;

        public static readonly UInt32 STEAM_APP_ID = 0;

        /// <summary>
        /// Compared as an exact lowercase string. CommonHelper switches download hosts on failure
        /// only when this value equals cn.
        /// </summary>
        public static readonly string AREA = "cn";//国内版 cn,国际版 en，日本版 jp

        /// <summary>
        /// Must stay declared above API_SERVER. Static fields initialize in textual order and
        /// API_SERVER reads this value, so moving it below would make API_SERVER see the default
        /// main channel.
        /// </summary>
        public static readonly ProductChannel ProductType = ProductChannel.main;

        public static readonly bool IsDebug = false;
        public static readonly string DevEnv = "online";

        public static readonly string IM_APPID = "IM_APP_ID";
        /// <summary>
        /// Chosen once at type initialization: only the steam channel gets the first server, and
        /// every other channel, including the current main, gets the second.
        /// </summary>
        public static readonly string API_SERVER = ProductType == ProductChannel.steam ? "https://api-cn.service.example" : "https://api.service.example:8760";
        public static readonly string IM_ROUTE = "";
        public static readonly string WEBSOCKET_SERVER = "wss://api.service.example:8759/ws";
        public static readonly string WEB_IM_URL = "https://im-web-application.service.example";
        /// <summary>
        /// The Uri-typed endpoints are parsed when the class initializes, so a malformed address
        /// would throw TypeInitializationException on first access to any Config member. The string
        /// endpoints are parsed only where they are used.
        /// </summary>
        public static readonly Uri CHARACTER_STORE_SERVE = new Uri("https://characterugc-application.service.example/#/");
        public static readonly string MODEL_WEB_URL = "https://service.example:8765/";
        public static readonly Uri FEEDBACK_SERVE = new Uri("https://petsetting-application.service.example/");
        public static readonly Uri FQA_SERVE = new Uri("https://petsetting-application.service.example/#/fqa");
        public static readonly Uri ACHIEVEMENT_SERVE = new Uri("https://petnumericalsystem-application.service.example/");
        public static readonly Uri PROP_SERVE = new Uri("https://petsetting-application.service.example/#/prop");
        public static readonly Uri Payment_SERVE = new Uri("https://petsetting-application.service.example/#/payment");
        public static readonly Uri STATISTICS_API = new Uri("https://api.service.example:18760");
        public static readonly Uri GAMELIBRARY_SERVER = new Uri("https://petsetting-application.service.example/#/library");
        public static readonly Uri ACTIVITYPAGR_SERVER = new Uri("https://activitysquare-application.service.example/");
        public static readonly Uri ARCHIVE_SERVER = new Uri("https://collectionillustratedbook-application.service.example/#/");
        public static readonly Uri BACKPACK_SERVER = new Uri("https://petsetting-application.service.example/#/backpack");
        public static readonly Uri ACTIVITY_PAYMENT_SERVER = new Uri("https://petsetting-application.service.example/#/activitypayment");
        public static readonly Uri ACTIVITY_EMAIL_SERVER = new Uri("https://petsetting-application.service.example/#/mail");
        public static readonly Uri ACTIVITY_PAY_SUCCEED_SERVER = new Uri("https://petsetting-application.service.example/#/activitypaymentsuccess");
        public static readonly Uri STORYTASK_SERVER = new Uri("https://storymissionpage-application.service.example/");
        public static readonly Uri RatingSTORYTASK_SERVER = new Uri("https://storymissionpage-rate-application.service.example/");
        public static readonly Uri PASSPAGE_SERVER = new Uri("https://dailyrewardspass-application.service.example/#/");
        public static readonly Uri Membership_SERVER = new Uri("https://petsetting-application.service.example/#/membership");
        public static readonly Uri AITool_Server = new Uri("https://im-web-deepseek-application.service.example/");
        public static readonly string OfficalWebSite = "https://www.site.example/?channel=tx";
        public static readonly string DownLoadBrinoRoWEBSITE = "https://download.site.example/beta/app_tx_main.exe";

        public static readonly string SentryDsn = "https://SENTRY_PUBLIC_KEY@api.service.example:9043/17";


        /// <summary>
        /// 截图配置
        /// </summary>
        internal class Screenshot
        {
            public Screenshot() { }
            /// <summary>
            /// 截屏文件大小，单位kb
            /// </summary>
            public static readonly int SCREENSHOT_FILE_SIZE = 1;
            /// <summary>
            /// 屏幕截图间隔，单位毫秒
            /// </summary>
            public static readonly int SCREENSHOT_DURATION = 1000;
            /// <summary>
            /// 修改图片的大小
            /// </summary>
            public static readonly int SCREENTSHOT_RESIZE_WIDTH = 1920;
            /// <summary>
            /// ssim计算相似度的阈值
            /// </summary>
            public static readonly double SSIM = 0.98;
        }

        /// <summary>
        /// Values follow declaration order starting from main = 0, so main is also the default of
        /// an unset ProductChannel. Adding members anywhere but the end renumbers the later ones,
        /// which matters wherever a value is stored or compared as a number.
        /// </summary>
        public enum ProductChannel
        {
            main,
            steam,
            LZ,
            tx_mascot,
            sydavik,
            Welvolin,
            dalravia,
            DD,
            LZLITE,
            rog,
        }
    }
}
