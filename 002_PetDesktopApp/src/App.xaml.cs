/*
 * Boots the desktop pet client under Prism. The constructor starts error reporting, and OnStartup
 * parses the command line and takes a named mutex so only one instance runs per product channel.
 * It then lets Prism build the container from RegisterTypes and ConfigureModuleCatalog and show
 * the shell, and starts background workers. OnExit releases the mutex and logs the exit once.
 */
using PetDesktopApp.Domain.Business.CommandLineParse;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Login;
using PetDesktopApp.Helper.UIThreadHangChecker;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views;
using Prism.Ioc;
using System;
using System.Threading;
using System.Windows;
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Appcenter;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.Domain.Business.Sydavik;
using Prism.Unity;
using Sentry;
using System.Linq;
using PetDesktopApp.Domain.Model;
using Prism.Modularity;
using ExitEventArgs = System.Windows.ExitEventArgs;

#nullable disable
namespace PetDesktopApp;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : PrismApplication
{
    #region Initialization
    private Mutex mutex;
    private int _isDisposed;
    public App()
    {
        // Set in the constructor so the recorded start time comes before Sentry setup and all of
        // OnStartup.
        AppController.StartTime = DateTime.Now;
        SentrySdk.Init(options =>
        {
            options.Dsn = Helper.Config.SentryDsn;
            options.AutoSessionTracking = true;
            options.StackTraceMode = StackTraceMode.Enhanced;
            // A rate of 0 turns off performance tracing while error and session reporting still
            // run.
            options.TracesSampleRate = 0;
            // Global mode keeps one scope shared by all threads, which suits a desktop process.
            options.IsGlobalModeEnabled = true;
        });
    }
    private CommandLineParser cmdParser = new CommandLineParser();
    #endregion
    protected override Window CreateShell()
    {
        return Container.Resolve<MainWindow>();
    }
    protected override async void OnStartup(StartupEventArgs e)
    {
        // A false result from the parser ends startup here, before the mutex is taken or the shell
        // is built.
        if (!await cmdParser.Parse(e))
        {
            return;
        }

        var appName = Global.AppName;
        if (Config.ProductType == Config.ProductChannel.sydavik)
        {
            appName = "brinoro-client-sydavik";
        }
        else if (Config.ProductType == Config.ProductChannel.LZ)
        {
            appName = "brinoro-client-gardelor";
        }

        // The mutex name depends on the channel, so builds of different channels do not block each
        // other. ret is false when another process already owns this name.
        mutex = new Mutex(true, appName, out var ret);
        if (!ret)
        {
            mutex.Close();
            mutex = null;

            // A second launch with an argument starting with "--from=gardelor-" (any case) exits
            // silently. Any other second launch loads the language on a directly created view
            // model, because base.OnStartup has not run yet, and then shows the already-running
            // message.
            if (!e.Args.Any(arg => arg.StartsWith("--from=gardelor-", StringComparison.OrdinalIgnoreCase)))
            {
                var setVm = new SetViewModel();
                setVm.LoadLanguageSet();
                DialogMessageBox.Show(Assets.LanguageSourse.Language.the_current_process_already_exists);
            }

            // OnExit still runs after this call, and with mutex null its release steps are
            // skipped.
            Application.Current.Shutdown();
            return;
        }

        // 此方法会进行应用是否异常退出的判断，需要在保证应用单实例后启动
        AppcenterHelper.Register();
        
        base.OnStartup(e);

        // Queued on the dispatcher, so it runs after the current startup work and loads the
        // language on the container's singleton SetViewModel.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            var setVm = Global.Container.Resolve<SetViewModel>();
            setVm.LoadLanguageSet();
        });

        // Channels other than these four start no upgrade worker.
        if (Config.ProductType == Config.ProductChannel.DD ||
            Config.ProductType == Config.ProductChannel.LZ ||
            Config.ProductType == Config.ProductChannel.LZLITE)
        {
            ContinuousWorker<UpgradeAssistant>.Instance.Start();
        }
        else if (Config.ProductType == Config.ProductChannel.sydavik)
        {
            ContinuousWorker<XYUpgradeAssistant>.Instance.Start();
        }

        ContinuousWorker<UIThreadHangChecker>.Instance.Start();
        UnHandledExceptionHelper.Catch(this);
    }
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<SetViewModel>();
        containerRegistry.RegisterSingleton<ViewModels.MainWindowViewModel>();
        containerRegistry.RegisterSingleton<Helper.Chat.ChatHelper>();
        containerRegistry.RegisterSingleton<ShellModule>();
        containerRegistry.RegisterSingleton<IConfigReaderProvider, ConfigReaderProvider>();
        containerRegistry.RegisterSingleton<Helper.AppWatcher.IAppWatch, Helper.AppWatcher.AppWatchHelper>();
        containerRegistry.Register(typeof(PetClient.Helper.IHotKeySubscriber), typeof(ViewModels.MainWindowViewModel), null);
    }
    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<ShellModule>();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        try
        {
            // Exchange returns the old flag, so only the first call runs the cleanup and later
            // calls do nothing.
            if (Interlocked.Exchange(ref _isDisposed, 1) == 0)
            {
                // 释放资源的代码放在这里面
                mutex?.ReleaseMutex();
                mutex?.Close();
                if (CommonHelper.IsUIMode())
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.EXIT_APP);
                }


                LogUtil.LogInfo("application exit", true);
                base.OnExit(e);
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "exception on app exit");
        }
    }
}
