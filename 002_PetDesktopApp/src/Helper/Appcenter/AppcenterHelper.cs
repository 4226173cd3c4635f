using PetClient.Helper;
using PetDesktopApp.Helper.Log;
using Sentry;

namespace PetDesktopApp.Helper.Appcenter
{
    /// <summary>
    /// 异常退出检测: 运行期间留一个标记文件，正常退出时删除；启动时它还在，说明上次没有正常退出，报给 Sentry
    /// </summary>
    public static class AppcenterHelper
    {
        public static void Register()
        {
            // The file holds the start time of the run that wrote it.
            string flag = Path.Combine(FileHelper.DataPath, "running.flag");
            if (File.Exists(flag))
            {
                string message = "the last run did not exit normally, started at " + File.ReadAllText(flag);
                LogUtil.LogWarning(message);
                SentrySdk.CaptureMessage(message, SentryLevel.Warning);
            }
            // Written fresh on each start, replacing any stale flag.
            File.WriteAllText(flag, DateTime.Now.ToString("O"));
            // Exit does not fire on a crash or kill, so the flag survives for the next start. This
            // needs Application.Current to exist.
            Application.Current.Exit += (s, e) => File.Delete(flag);
        }
    }
}
