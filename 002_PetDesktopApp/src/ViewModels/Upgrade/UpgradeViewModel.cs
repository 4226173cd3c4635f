/*
 * Drives the upgrade window: it compares the running version with the server's version info, then
 * sets the message, button text and background. On confirm it has the UpgradeAssistant singleton
 * download the package, checks the file's MD5 and launches the installer silently before shutting
 * the application down. The UpgradeStatus setter is the single place that turns a status into
 * UpgradeMessage, ButtonTitle and ShowProgress, and through ShowProgress it also decides ShowBtn.
 * The constructor may start a background cover-image download and, for auto-install versions, call
 * OnConfirm at once. OnConfirm and the close command share installCancellationTokenSource and the
 * LanguageChanged subscription, so closing stops the progress polling and removes the
 * subscription.
 */
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.Upgrade;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace PetDesktopApp.ViewModels.Upgrade
{
    public class UpgradeViewModel: Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Window whose Opacity and WindowState this model sets directly; it is first set by the
        /// constructor and then replaced with the window passed to OnWindowLoadedCmd.
        /// </summary>
        private System.Windows.Window wnd = null;

        /// <summary>
        /// Belongs to the current install attempt: each OnConfirm run cancels, disposes and
        /// replaces it, and the close and failure paths cancel it; it is null before the first
        /// confirm and after a failure.
        /// </summary>
        private CancellationTokenSource installCancellationTokenSource = null;
        /// <summary>
        /// Server-side version info; every version comparison, MD5 check and analytics payload in
        /// this class reads from it.
        /// </summary>
        private PetService.Http.CheckVersion.VersionInfo versionInfo = null;
        public string description = "";
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description,  value); }
        }

        public string Version => versionInfo?.Version;


        private bool showError = false;
        public bool ShowError
        {
            get { return showError; }
            set { SetProperty(ref showError, value); }
        }

        private UpgradeStatus upgradeStatus;
        /// <summary>
        /// Each status sets the message, button title and progress flag together, e.g. GradeFailed
        /// sets ShowProgress false, so ShowBtn becomes true and the retry button appears; any
        /// status not listed leaves all three unchanged.
        /// </summary>
        public UpgradeStatus UpgradeStatus
        {
            get { return upgradeStatus; }
            set {              
                SetProperty(ref upgradeStatus, value);
                switch (value)
                {            
                    case UpgradeStatus.Loading://查询最新版本中。                        
                        ShowProgress = true;
                        UpgradeMessage = Language.updating;
                        break;
                    case UpgradeStatus.Grading://正在升级中。
                        UpgradeMessage = Language.updating;
                        ButtonTitle= Language.the_update_is_complete;
                        ShowProgress = true;
                        break;
                    case UpgradeStatus.GradeSuccess://升级成功
                        UpgradeMessage = Language.the_update_is_complete;
                        ButtonTitle= Language.the_update_is_complete;
                        ShowProgress = true;
                        break;
                    case UpgradeStatus.GradeFailed://升级失败了
                        UpgradeMessage = Language.the_update_failed;
                        ButtonTitle= Language.retry;
                        ShowProgress= false;
                        break;
                }
            }
        }

        /// <summary>
        /// Chosen only by Config.AREA: "cn" gets the regional site, and any other area gets the
        /// other site; OfficialLink below makes the same choice as a Uri.
        /// </summary>
        public string OfficialLinkText
        {
            get
            {
                if (Config.AREA == "cn")
                {
                    return "https://www.desktoppet-cn.example";
                } else
                {
                    return "https://www.desktoppet.example";
                }
            }
        }
        public Uri OfficialLink
        {
            get
            {
                if (Config.AREA == "cn")
                {
                    return new Uri("https://www.desktoppet-cn.example");
                } else
                {
                    return new Uri("https://www.desktoppet.example");
                }
            }
        }

        private ImageSource upgradePageBackground;
        public ImageSource UpgradePageBackground
        {
            get { return upgradePageBackground; }
            set { SetProperty(ref upgradePageBackground, value); }
        }

        private string upgradeMessage;
        public string UpgradeMessage
        {
            get { return upgradeMessage; }
            set { SetProperty(ref upgradeMessage, value); }
        }
        private string buttonTitle = Language.update_now;
        public string ButtonTitle
        {
            get { return buttonTitle; }
            set { SetProperty(ref buttonTitle, value); }
        }

        /// <summary>
        /// Has no backing field and never raises its own change event, so the view only refreshes
        /// it when OnConfirm's polling loop raises it; the cast truncates, e.g. 42.9 becomes 42.
        /// </summary>
        public int DownadPercent
        {
            get
            {
                return (int)ContinuousWorker<UpgradeAssistant>.Instance.DownloadPercent;
            }
        }
        public string AppName
        {
            get
            {
				// The tx_mascot channel takes precedence over the area; otherwise "cn" and "jp"
				// get their own titles and every other area gets the English one.
				if (Config.ProductType == Config.ProductChannel.tx_mascot)
				{
                    return Language.app_title_txj;
                }
				else if (Config.AREA == "cn")
                {
                    return Language.app_title_cn;
                } else if (Config.AREA == "jp")
                {
                    return Language.app_title_jp;
                } else
                {
                    return Language.app_title_en;
                }
            }
        }

        private bool showProgress = false;
        /// <summary>
        /// 是否展示下载升级包的进度和升级升级包提示。
        /// </summary>
        public bool ShowProgress
        {
            get { return showProgress; }
            set { 
                SetProperty(ref showProgress, value);
                // ShowBtn is computed from showProgress, so its change has to be announced by hand
                // whenever ShowProgress is set.
                RaisePropertyChanged(nameof(ShowBtn));
            }
        }
        /// <summary>
        /// 显示按钮
        /// </summary>
        public bool ShowBtn
        {
            get { return !showProgress; }
        }
        public ICommand ConfirmCmd { get; set; }
        public ICommand OnWindowLoadedCmd { get; set; }
        public ICommand OnCloseCmd { get; set; }
        public ICommand OnMinimizeCmd { get; set; }
        private bool isForceInstall = false;
        /// <summary>
        /// 运营首页是否强制升级狗狗版本。
        /// </summary>
        public bool IsForceInstall
        {
            get { return isForceInstall; }
            set { SetProperty(ref isForceInstall, value); }
        }
        private double opacity = 1;
        /// <summary>
        /// 升级页是否展示。
        /// </summary>
        public double Opacity
        {
            get { return opacity; }
            set {
                SetProperty(ref opacity, value);
                // Pushes the value onto the window as well, so setting 0 hides the window
                // outright; the constructor uses this to run an already-downloaded install without
                // showing the page.
                if (wnd != null) { wnd.Opacity = value; }
            }
        }
        public UpgradeViewModel(PetService.Http.CheckVersion.VersionInfo info, System.Windows.Window wnd)
        {
            // The bundled background is set first, so the page has an image right away and keeps
            // it if the cover download fails.
            if (Config.ProductType == Config.ProductChannel.tx_mascot)
            {
                upgradePageBackground = new BitmapImage(new Uri("/Assets/Images/Static/upgrade_bg_TXMascot.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                upgradePageBackground = new BitmapImage(new Uri("/Assets/Images/Static/upgrade_bg.png", UriKind.RelativeOrAbsolute));
            }
            // Runs in the background with a 10-second timeout and saves the file under DataPath
            // using the cover URL's file name; on any non-success status it logs a warning and
            // keeps the default image.
            if (!string.IsNullOrWhiteSpace(info.CoverImg))
            {
                //加载升级页面背景图片
                Task.Run(async () =>
                {
                    try
                    {
                        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                        string downloadFile = Path.Combine(FileHelper.DataPath, Path.GetFileName(info.CoverImg));
                        var (status, message) = await CommonHelper.DonwnloadAsync(cancellationTokenSource.Token, info.CoverImg, downloadFile, null);
                        if (status != Control.WaylandArmor.DownloadResultStatus.Success)
                        {
                            Helper.Log.LogUtil.LogWarning("下载升级背景图片失败:" + info.CoverImg);
                            return;
                        }

                        // Decoding from an in-memory copy with OnLoad caching, then freezing the
                        // result, leaves the bitmap with no file handle and lets this
                        // worker-thread bitmap be used by the UI thread; that is why the file can
                        // be deleted afterwards.
                        var bytes = File.ReadAllBytes(downloadFile);
                        using (MemoryStream stream = new MemoryStream(bytes))
                        {
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.StreamSource = stream;
                            bitmap.EndInit();
                            bitmap.Freeze();
                            UpgradePageBackground = bitmap;
                        }

                        // Deletion happens only on the success path; any exception skips it and is
                        // logged.
                        File.Delete(downloadFile);
                    }
                    catch (Exception ex)
                    {
                        Helper.Log.LogUtil.LogError(ex, "下载升级背景图片失败");
                    }
                });
            }
            // The background task above captures the info parameter, not this field, so assigning
            // it here afterwards does not affect that task.
            versionInfo = info;
            this.wnd = wnd;
            Description = versionInfo.Description;
            InitCommand();
            // A negative comparison is treated as a newer version being available; zero or
            // positive takes the "already latest" branch below.
            if (Global.Version.CompareTo(versionInfo.Version) < 0)
            {
                UpgradeMessage = string.Format(Language.discover_the_new_version, new object[0]);
                // Writes the backing field, so no PropertyChanged is raised for ButtonTitle here.
                buttonTitle = Language.update_now;
                IsForceInstall = versionInfo.IsForceInstall;
                // For auto-install, an installer file that already exists and whose MD5 equals
                // Md5Sign sets Opacity to 0 so the install runs invisibly; otherwise the page
                // stays visible and shows progress. The analytics event records which of the two
                // happened.
                if (versionInfo.IsAutoInstall)
                {
                    //有新版本，并且强制升级的情况下。
                    //自动点击升级按钮。
                    string f = ContinuousWorker<UpgradeAssistant>.Instance.GetUpgradePackagePath();
                    //升级包已经下载完成。
                    Opacity = File.Exists(f) && MD5Helper.CalculateFileMD5(f) == versionInfo.Md5Sign ? 0 : 1;
                    if (Opacity == 0)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_SLIENCE, new Newtonsoft.Json.Linq.JObject
                        {
                            ["Version"] = versionInfo.Version,
                            ["IsForceInstall"] = versionInfo.IsForceInstall
                        });
                    }
                    else
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_PAGE_LOAD, new Newtonsoft.Json.Linq.JObject
                        {
                            ["mode"] = "ActiveInstall",
                            ["Version"] = versionInfo.Version,
                            ["IsForceInstall"] = versionInfo.IsForceInstall
                        });
                    }
                    // OnConfirm's task is not awaited, so the constructor returns while the
                    // download and install continue.
                    OnConfirm();
                }
            }
            else
            {
                // With no newer version, the message depends only on IsAutoInstall, and the button
                // just acknowledges.
                UpgradeMessage = info.IsAutoInstall ? Language.updating : Language.it_is_currently_the_latest_version;
                buttonTitle = Language.i_know;
            }
            // Handled on the UI thread; the only place this subscription is removed is the normal
            // close path of OnCloseCmd.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LanguageChanged>().Subscribe(RenewText, ThreadOption.UIThread);
        }
        /// <summary>
        /// 初始化按钮等控件命令
        /// </summary>
        private void InitCommand()
        {
            ConfirmCmd = new AsyncDelegateCommand(OnConfirm);
            // Takes the view's window as wnd. For the steam channel it clears the tip text and,
            // when a newer version exists, tells the user to update through that store, because
            // OnConfirm only closes the window for that channel.
            OnWindowLoadedCmd = new Prism.Commands.DelegateCommand<System.Windows.Window>((wnd) =>
            {
                this.wnd = wnd;
                if (Config.ProductType == Config.ProductChannel.steam)
                {
                    (wnd as PetDesktopApp.Views.Upgrade.Upgrade)?.TipTb?.Inlines?.Clear();
                    if (Global.Version.CompareTo(versionInfo.Version) < 0)
                    {
                        ButtonTitle = Language.i_know;
                        (wnd as PetDesktopApp.Views.Upgrade.Upgrade).TipTb.Text = Language.goto_steam_to_update;
                    }
                }
            });
            OnMinimizeCmd = new Prism.Commands.DelegateCommand(() =>
            {
                if (wnd != null) wnd.WindowState = System.Windows.WindowState.Minimized;
            });
            OnCloseCmd = new Prism.Commands.DelegateCommand(() =>
            {
                // Reports the status at the moment of closing before deciding whether closing is
                // allowed.
                VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_CLOSED, new Newtonsoft.Json.Linq.JObject
                {
                    ["status"] = this.UpgradeStatus.ToString(),
                    ["Version"] = versionInfo.Version,
                    ["IsForceInstall"] = versionInfo.IsForceInstall
                });
                // For a newer forced version, closing is refused: Cancel in the dialog shuts the
                // whole application down, and any other answer restarts the install and returns
                // with the window still open and subscribed.
                if (Global.Version.CompareTo(versionInfo.Version) < 0 && versionInfo.IsForceInstall)
                {
                    if (DialogMessageBox.Show(Language.this_update_is_important, "", System.Windows.MessageBoxButton.OKCancel, 350, false, Language.continue_updating, Language.cancel_and_exit) == System.Windows.MessageBoxResult.Cancel)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                    {
                        OnConfirm();
                        return;
                    }
                }
                // The install token is cancelled before the window closes, so the polling loop
                // stops and the in-flight OnConfirm returns after its download without launching
                // the installer.
                installCancellationTokenSource?.Cancel();
                installCancellationTokenSource?.Dispose();
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LanguageChanged>().Unsubscribe(RenewText);
                wnd?.Close();
            });
        }

        private void RenewText()
        {
            // Only AppName is refreshed on a language change; other text set earlier from Language
            // keeps its old value.
            RaisePropertyChanged(nameof(AppName));
        }

        /// <summary>
        /// 开始安装按钮事件
        /// </summary>
        private async Task OnConfirm()
        {
            // Up-to-date versions just close the window, and the steam channel closes it as well,
            // without the analytics event and without downloading.
            if (Global.Version.CompareTo(versionInfo.Version) >= 0)
            {
                //如果当前版本大于或者等于服务器版本。那么直接提示成功。
                VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_CLICK_MAIN_BUTTON, new Newtonsoft.Json.Linq.JObject
                {
                    ["mode"] = "Latest",
                    ["Version"] = versionInfo.Version,
                    ["IsForceInstall"] = versionInfo.IsForceInstall
                });
                wnd?.Close();
                return;
            } else if (Config.ProductType == Config.ProductChannel.steam)
            {
                wnd?.Close();
                return;
            }
            VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_CLICK_MAIN_BUTTON, new Newtonsoft.Json.Linq.JObject
            {
                ["mode"] = "Old",
                ["Version"] = versionInfo.Version,
                ["IsForceInstall"] = versionInfo.IsForceInstall
            });

            try
            {
                // Clears the previous error, and Grading switches the page to progress mode before
                // the download starts.
                ShowError = false;
                Description = versionInfo.Description;
                UpgradeStatus = UpgradeStatus.Grading;
                // Cancelling the previous attempt's source stops its polling loop and keeps it
                // from installing, so repeated confirms do not race.
                installCancellationTokenSource?.Cancel();
                installCancellationTokenSource?.Dispose();
                installCancellationTokenSource = new CancellationTokenSource();

                //task
                Task downloadTask = ContinuousWorker<UpgradeAssistant>.Instance.DownloadPackageWhenCheckNew(true);
                CancellationToken ctk = installCancellationTokenSource.Token;
                // Polls on the caller's synchronization context every 250 ms, raising
                // DownadPercent until the token is cancelled or the download task finishes. The
                // final raise after the loop shows the last percentage.
                Task.Factory.StartNew(async () =>
                {
                    while (!ctk.IsCancellationRequested && (!downloadTask.IsCompleted && !downloadTask.IsCanceled && !downloadTask.IsFaulted))
                    {
                        RaisePropertyChanged(nameof(DownadPercent));
                        await Task.Delay(250);
                    }
                    RaisePropertyChanged(nameof(DownadPercent));
                }, ctk, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                // A faulted download rethrows here and lands in the catch, which puts the page
                // into the failed state.
                await downloadTask;
                // Cancellation from the close command or a newer confirm ends this attempt
                // quietly, with no install and no error shown.
                if (ctk.IsCancellationRequested)
                {
                    return;
                }
                string upgradePackagePath = ContinuousWorker<UpgradeAssistant>.Instance.GetUpgradePackagePath();
                //下载升级包是否存在 并且下载的文件 MD5值相同。
                if (File.Exists(upgradePackagePath) && MD5Helper.CalculateFileMD5(upgradePackagePath) == versionInfo.Md5Sign)
                {
                    //保存当前升级的版本
                    ConfigManager.Save("AutoUpdate", versionInfo.Version);
                    VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_PAGE_DOWNLOAD_SUCCEED, new Newtonsoft.Json.Linq.JObject
                    {
                        ["Version"] = versionInfo.Version,
                        ["IsForceInstall"] = versionInfo.IsForceInstall
                    });
                    // Shell execute with "/S" starts the installer silently, and the "runas" verb,
                    // when requested, asks Windows to start it elevated.
                    var psi = new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = upgradePackagePath,
                        Arguments = "/S",
                    };
                    if (IsNeedRunUpgradePackageAsAdmin() == true)
                    {
                        psi.Verb = "runas";
                    }
                    Process.Start(psi);
                    // Shutdown is requested straight after the installer starts, so the installer
                    // does not run while this application is still fully up.
                    System.Windows.Application.Current.Shutdown();
                    wnd?.Close();
                    UpgradeStatus = UpgradeStatus.GradeSuccess; 
                }
                else
                {
                    throw new Exception("the download package file md5 is error.");
                }
            }
            catch (Exception ex)
            {
                // Restores full opacity so a page hidden for a silent install becomes visible to
                // show the error, with the exception message as the description and the retry
                // button.
                Opacity = 1;
                ShowError = true;
                Description = ex.Message;
                UpgradeStatus = UpgradeStatus.GradeFailed;
                installCancellationTokenSource?.Cancel();
                installCancellationTokenSource?.Dispose();
                // Set to null after disposal so later cancel or dispose calls from the close
                // command are skipped.
                installCancellationTokenSource = null;
                VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_ERROR, new Newtonsoft.Json.Linq.JObject
                {
                    ["message"] = ex.ToString(),
                    ["detail"] = ex.ToString(),
                });
            }
        }

        /// <summary>
        /// Gets the assembly title; an empty title returns false. It then opens that title's
        /// uninstall key under HKEY_LOCAL_MACHINE with full control: a SecurityException returns
        /// true, and a missing key (OpenSubKey returns null), a successful open or any other
        /// exception returns false.
        /// </summary>
        public bool IsNeedRunUpgradePackageAsAdmin()
        {
            try
            {
                string appName = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? "";
                if (string.IsNullOrEmpty(appName))
                {
                    return false;
                }
                string regPath = $@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{appName}";
                using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                return false; // 有权限
            }
            catch (System.Security.SecurityException)
            {
                return true; // 权限不足
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
