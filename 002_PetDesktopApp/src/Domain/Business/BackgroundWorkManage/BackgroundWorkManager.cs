using PetClient.Helper;
using PetDesktopApp.Domain.Business.UploadLog;
using PetDesktopApp.Domain.Business.UserActiveTrack;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.EventBus;
using Prism.Events;

namespace PetDesktopApp.Domain.Business.BackgroundWorkManage;

/// <summary>
/// 后台任务: 活跃度上报; 登录期间统计连续在线、定时上传日志; 后台运行模式下暂停屏幕识别
/// </summary>
public class BackgroundWorkManager
{
    private bool _screenshot;

    /// <param name="screenshot">屏幕识别开关</param>
    public BackgroundWorkManager(bool screenshot)
    {
        _screenshot = screenshot;
        // Daily and interaction tracking start at construction, independent of login.
        UserActiveTracker.Instance.StartDailyActiveTrack();
        UserActiveTracker.Instance.StartInteractionActiveTrack();

        var ea = ContainerLocator.Container.Resolve<IEventAggregator>();
        ea.GetEvent<LogInEvent>().Subscribe(OnLogin);
        ea.GetEvent<LogOutEvent>().Subscribe(OnLogout);
        // The flag is remembered so that returning from background restarts recognition only when
        // it is switched on.
        ea.GetEvent<ScreenshotSetChange>().Subscribe(arg => _screenshot = arg.Value);
        ea.GetEvent<AppRunModeChangedEvent>().Subscribe(OnRunModeChanged);
    }

    private void OnLogin()
    {
        UserActiveTracker.Instance.StartContinuousOnline30MinsTrack();
        UploadLogWorker.Instance.Start();
    }

    private void OnLogout(string reason)
    {
        UserActiveTracker.Instance.StopContinuousOnline30MinsTrack();
        UploadLogWorker.Instance.Stop();
    }

    private void OnRunModeChanged(RunMode mode)
    {
        // Background mode always stops recognition, whatever the flag says.
        if (mode == RunMode.Background)
        {
            ScreenshotManager.Instance.Stop();
        }
        else if (_screenshot)
        {
            ScreenshotManager.Instance.Start();
        }
    }
}
