/*
 * Periodically checks the server for a newer client build, downloads and verifies its package, and
 * unpacks it into a versioned program folder. The constructor registers
 * DownloadPackageWhenCheckNew as the worker action on a threading timer with a 15-minute period.
 * Each run is guarded by the isRunning flag, so overlapping runs skip. A version file beside the
 * data directory records which build was installed, so later runs can skip the work and remove a
 * leftover package.
 */
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetDesktopApp.Views.Set;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using static PetDesktopApp.Domain.Model.Global;
using static PetDesktopApp.Helper.Volc.data.VolcEvents;
using static PetDesktopApp.Views.Set.BlankSetFrame;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace PetDesktopApp.Domain.Business.Sydavik
{
    public class XYUpgradeAssistant : ContinuousWorker<XYUpgradeAssistant>
    {
        /// <summary>
        /// 15 × 60 × 1000 = 900000 ms, passed to the base worker as the timer period.
        /// </summary>
        private const int CheckNewVersionTimmerInterval = 15 * 60 * 1000;//每15分钟检查一次
        public XYUpgradeAssistant() : base(ContinuousWorker.TimerType.ThreadingTimer, TimeSpan.FromMilliseconds(CheckNewVersionTimmerInterval), null)
        {
            // Registered as the worker action. The delegate only starts the background check and
            // returns at once.
            _taskAction = DownloadPackageWhenCheckNew;

        }


        public string GetUpgradePackagePath()
        {
            // Every version uses the same file name, so each download overwrites the previous
            // package and cleanup can find it without knowing the version.
            return Path.Combine(PetClient.Helper.FileHelper.DataPath, $"upgrade_package.zip");
        }

        /// <summary>
        ///检查新版本时，下载对应的升级包
        /// </summary>
        /// <returns></returns>
        public async Task DownloadPackageWhenCheckNew()
        {

            // Fire-and-forget: the returned Task completes at once, and exceptions stay inside
            // this lambda, where they are logged.
            _ = Task.Run(async () =>
            {
                // Atomically sets isRunning from 0 to 1. If it was already 1, another check is in
                // progress and this run exits without touching the flag, so only the owning run
                // resets it in finally.
                if (Interlocked.CompareExchange(ref isRunning, 1, 0) == 1)
                {
                    LogUtil.LogInfo("check upgrade task is running,skip current check");
                    return;
                };
                try
                {
                    var newVersonRecord = await UpgradeAssistant.CheckNewVersion();
                    var upgradeVersionPackagePath = GetUpgradePackagePath();
                    if (newVersonRecord == null) return;
                    //当前版本不低于服务端版本--跳过处理
                    if (new Version(Domain.Model.Global.Version) >= new Version(newVersonRecord.Verson)) return;
                    //查看是否已经下载升级文件，并是否与服务端此时版本一致，如果非一致性版本需要重新下载并检查MD5
                    var configFile = Path.Combine(PetClient.Helper.FileHelper.DataPath, "../brinoro_config.json");
                    if (File.Exists(configFile))
                    {
                        var brinoroConfig = JToken.Parse(File.ReadAllText(configFile)) as JObject;
                        var curVersion = brinoroConfig?["version"]?.ToString();
                        // System.Version compares each component numerically, e.g. 1.2.10 is newer
                        // than 1.2.9. A missing version key gives null, whose Version constructor
                        // throws and ends this run in the catch.
                        if (new Version(curVersion) >= new Version(newVersonRecord.Verson))
                        {
                            //如果升级文件还在，说明升级中途被打断，删除已下载的升级包
                            if (File.Exists(upgradeVersionPackagePath)) File.Delete(upgradeVersionPackagePath);
                            return;
                        }

                    }
                    //下载升级包
                    var downloadFile = GetUpgradePackagePath();
                    var (errorCode, msg) = await CommonHelper.DonwnloadAsync(null, newVersonRecord.DownloadUrl, downloadFile, null);
                    // The package counts as valid only if the download returned code 0 and its MD5
                    // matches the server's signature.
                    if (errorCode == 0 && MD5Helper.CalculateFileMD5(downloadFile) == newVersonRecord.Md5Sign)//检查MD5一致性
                    {
                        //解压到Program目录
                        var unziPath = Path.Combine(PetClient.Helper.FileHelper.DataPath, $"../Program", newVersonRecord.Verson);
                        if (await PetClient.Helper.FileHelper.ExtractToDirectoryWithOverwrite(downloadFile, unziPath, true))
                        {
                            //生成doudou_config.json文件，用于兼容开发机情况下判断升级后程序版本，用于启动最新程序
                            File.WriteAllText(configFile, $"{{\"version\":\"{newVersonRecord.Verson}\"}}");
                            LogUtil.LogInfo($"升级完成：{newVersonRecord.Verson}");
                        }
                    }
                    // The package is deleted on every path that reaches here, including a failed
                    // download or an MD5 mismatch, so the next run downloads it again.
                    File.Delete(downloadFile);
                    await VolcDataRequestManager.Instance.PostAsync("upgrade");
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "check upgrade has exception");
                }
                finally
                {
                    Interlocked.Exchange(ref isRunning, 0);
                }
            });


        }
        /// <summary>
        /// 0 when idle, 1 while a check runs; declared long so Interlocked can operate on it.
        /// </summary>
        private long isRunning = 0;
    }
}
