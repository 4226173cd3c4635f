using PetClient.Helper;
using PetDesktopApp.Helper.Log;
using PetService.Http.CheckVersion;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 每 15 分钟查一次新版本，有新版本就在后台预先下载安装包；升级窗口确认升级时也由它下载
    /// </summary>
    public class UpgradeAssistant : ContinuousWorker<UpgradeAssistant>
    {
        /// <summary>
        /// 服务端上比本程序新的版本
        /// </summary>
        public class NewVersionRecord
        {
            public string Verson { get; set; }
            public string DownloadUrl { get; set; }
            public string Md5Sign { get; set; }
        }

        /// <summary>
        /// Makes timer runs and user-confirmed downloads take turns, so two never write the package
        /// file at once.
        /// </summary>
        private readonly SemaphoreSlim _downloadLock = new(1, 1);

        /// <summary>
        /// 安装包下载进度 0-100
        /// </summary>
        public double DownloadPercent { get; private set; }

        public UpgradeAssistant() : base(TimerType.ThreadingTimer, TimeSpan.FromMinutes(15))
        {
            // Timer runs pass userConfirmed = false, so their errors are only logged.
            _taskAction = () => DownloadPackageWhenCheckNew();
        }

        public string GetUpgradePackagePath()
        {
            return Path.Combine(FileHelper.DataPath, "upgrade_package.exe");
        }

        /// <summary>
        /// 服务端版本高于本程序的版本时返回它，否则(或查询失败)为 null
        /// </summary>
        public static async Task<NewVersionRecord> CheckNewVersion()
        {
            var res = await CheckVersionRequest.GetClientVersion();
            if (res.ErrorCode != 0 || !Version.TryParse(res.Data?.Version, out var latest)
                || latest <= typeof(UpgradeAssistant).Assembly.GetName().Version)
            {
                return null;
            }
            return new NewVersionRecord { Verson = res.Data.Version, DownloadUrl = res.Data.DownloadUrl, Md5Sign = res.Data.Md5Sign };
        }

        /// <summary>
        /// 有新版本而本地没有 MD5 相符的安装包时下载它。
        /// userConfirmed: 用户确认升级时为 true，出错抛给调用方；后台检查只记日志
        /// </summary>
        public async Task DownloadPackageWhenCheckNew(bool userConfirmed = false)
        {
            await _downloadLock.WaitAsync();
            try
            {
                var record = await CheckNewVersion();
                if (record == null)
                {
                    return;
                }
                string path = GetUpgradePackagePath();
                // An existing package is reused when its MD5 matches the server's, compared
                // case-insensitively.
                if (!File.Exists(path) || !string.Equals(MD5Helper.CalculateFileMD5(path), record.Md5Sign, StringComparison.OrdinalIgnoreCase))
                {
                    DownloadPercent = 0;
                    // The callback value p is multiplied by 100 to fill the 0-100 range.
                    await CommonHelper.DonwnloadAsync(null, record.DownloadUrl, path, p => DownloadPercent = p * 100);
                    LogUtil.LogInfo($"upgrade package {record.Verson} downloaded");
                }
                // Also set to 100 when the existing package was reused.
                DownloadPercent = 100;
            }
            catch (Exception ex) when (!userConfirmed)
            {
                LogUtil.LogError(ex, "download upgrade package failed");
            }
            finally
            {
                // Also runs when an error propagates to a caller with userConfirmed = true, so the
                // lock is always freed.
                _downloadLock.Release();
            }
        }
    }
}
