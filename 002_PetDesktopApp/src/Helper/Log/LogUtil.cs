/*
 * Exposes one NLog-backed Microsoft.Extensions.Logging logger through static helpers. The static
 * constructor first points NLog's "allfile" file target at the app's log directory, and the logger
 * itself is built lazily on first use. Error calls that carry an exception are also sent to Sentry
 * and App Center crash reporting.
 */
namespace PetDesktopApp.Helper.Log
{
    using Microsoft.AppCenter.Crashes;
    using Microsoft.Extensions.Logging;
    using NLog;
    using NLog.Config;
    using NLog.Extensions.Logging;
    using NLog.Targets;
    using PetClient.Helper;
    using Sentry;
    using System;
    using System.IO;
    using ILogger = Microsoft.Extensions.Logging.ILogger;

    public class LogUtil
    {
        /// <summary>
        /// Built on the first access to Value, and every entry is written under the category
        /// "PetDesktopApp".
        /// </summary>
        public static Lazy<ILogger> Logger { get; private set; } = new Lazy<ILogger>(() => {
           var loggerFatcory = new NLogLoggerFactory();
            return loggerFatcory.CreateLogger("PetDesktopApp");
        });

        /// <summary>
        /// 静态构造函数，启动更改NLog的配置文件中Log文件输出地址
        /// </summary>
        static LogUtil()
        {
            // Requires the loaded NLog configuration to contain a FileTarget named "allfile".
            // Assigning Configuration back makes NLog apply the new path, which yields one file
            // per day through the ${shortdate} layout.
            LoggingConfiguration config = LogManager.Configuration;
            FileTarget target = config.FindTargetByName("allfile") as FileTarget;
            string dir = FileHelper.GetLogDir();
            target.FileName = Path.Combine(dir, "${shortdate}.log");
            LogManager.Configuration = config;
        }

        /// <summary>
        /// Passing show as false writes nothing, so callers can silence an entry without wrapping
        /// the call in an if.
        /// </summary>
        public static void LogInfo(string message, bool show = true)
        {
            if (show)
            {
                Logger.Value.LogInformation(message);
            }
        }
        public static void LogError(string Message)
        {
            Logger.Value.LogError(Message);
        }

        public static void LogError(Exception exception, string Message)
        {
            LogError(0, exception, Message);
        }
        public static void LogError(EventId eventId, Exception exception, string message, params object[] args)
        {
            Logger.Value.LogError(eventId, exception, message, args);
            // A non-null exception is also forwarded to Sentry and App Center, while the message
            // text goes only to the local log.
            if (exception != null)
            {
                SentrySdk.CaptureException(exception);
                Crashes.TrackError(exception);
            }
        }
        public static void LogWarning(string message)
        {
            Logger.Value.LogWarning(message);
        }

        public static void LogDebug(string message)
        {
        }

        /// <summary>
        /// Writes at Debug level, so whether the entry appears depends on the minimum level in the
        /// NLog rules.
        /// </summary>
        public static void LogTag(string message)
        {
            Logger.Value.LogDebug(message);
        }


        //专门给火山运营写日志
        internal static void Log2Volc(string msg)
        {
            Logger.Value.LogInformation(msg);

        }
    }
}
