/*
 * Orders the popups shown at start-up: the user guide, the upgrade prompt and the activity or
 * notice windows. For LZ and sydavik, the constructor only clears the first-run flag on a first
 * run and subscribes to nothing. Other channels show the guide when the character loads and then
 * complete showUserGuideCompleted. On login they run the upgrade check, wait for that completion
 * and fetch activity push data. The data fills two static queues, and DecideShowActivity opens one
 * dialog fed from them, preferring the activity list.
 */
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.Guide;
using PetDesktopApp.Views.Upgrade;
using PetService.Http.Activity;
using PetService.Http.CheckVersion;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp.Domain.Business.StartupPopupWindowDispatch;

public class StartupPopupWindowDispatcher : SingletonBase<StartupPopupWindowDispatcher>
{
    /// <summary>
    /// OnLogin awaits this before the cold-start window, so the character-loaded path must complete
    /// it before any activity window can appear.
    /// </summary>
    private TaskCompletionSource showUserGuideCompleted;
    /// <summary>
    /// Both queues are filled by ShowColdStartWindow and handed directly to the dialogs; entries
    /// accumulate across calls until ClearActivityList or ChangeShowPopupType clears them.
    /// </summary>
    public static ConcurrentQueue<SiteMessageList> _activityqueue = new ConcurrentQueue<SiteMessageList>();  //活动信息展示队列
    public static ConcurrentQueue<ActivityList> _activityListQueue = new ConcurrentQueue<ActivityList>();       //活动推送弹窗
    public StartupPopupWindowDispatcher()
    {
        showUserGuideCompleted = new TaskCompletionSource();

        if (Config.ProductType == Config.ProductChannel.LZ || Config.ProductType == Config.ProductChannel.sydavik)
        {
            //渠道客户端的冷启动，目前只展示用户引导
            if (ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFirstRunKey)
            {
                // Channel clients skip the guide, so the first-run flag is cleared here on first
                // launch.
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<IsAppFirstRunSetEvent>().Publish(false);
                showUserGuideCompleted.TrySetResult();
                return;
            }
        }
        else
        {
            // Login is handled on a background thread, while the guide path below runs on the UI
            // thread because it opens dialogs.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Subscribe(OnLogin, ThreadOption.BackgroundThread);

            //用于steam销售的用户引导流程
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ChracterLoadedEvent>().Subscribe(
            OnCharacterLoaded, ThreadOption.UIThread);
        }
    }

    private async void OnCharacterLoaded()
    {
        await TryShowUserGruide();
        // Runs whether or not the guide was shown, so on a non-first run OnLogin is released as
        // soon as the character loads.
        showUserGuideCompleted?.TrySetResult();
    }

    private async void OnLogin()
    {
        // Any upgrade dialog is awaited until it closes before the cold-start window.
        await TryShowUpgrade();

        //ShowColdStart 的前置是用户引导窗口结束后，所以要保证引导窗口结束
        await showUserGuideCompleted.Task;
        ShowColdStartWindow();//活动通知冷启动
    }

    private async Task<bool> TryShowUserGruide()
    {
        //检测是否是第一次启动
        if (!ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFirstRunKey)
        {
            return false;
        }

        // ContinueWith with an async lambda yields a task of a task; the outer await unwraps it
        // and the inner await waits for the whole guide sequence, including the guide window
        // closing. The scheduler from the current context keeps the dialogs on the UI thread.
        await await Task.Delay(2000).ContinueWith(async t =>
        {
            //模式选择窗口弹窗
            ModalDialogManager.ShowDialog(DialogType.Set, "role");
            DataReporter.TrackEvent("NewGuideExposure");
            //指引窗口弹窗
            Views.Guide.UserGuide userGuide = ModalDialogManager.ShowDialog(DialogType.Guide) as Views.Guide.UserGuide;
            userGuide?.Activate();
            // Waits for the guide window to signal close before the click report, the toast and
            // clearing the first-run flag.
            await userGuide?.CloseTaskSource.Task;

            DataReporter.TrackEvent("NewGuideClick", new() { { "click_type", 2 } });
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ToastMessageEvent>().Publish(new ToastMessageArg()
            {
                Message = Assets.LanguageSourse.Language.click_tab_to_start_talking_to_me_and_click_end_input_again,
                AutoDisappearSeconds = 60
            });

            // After this the first-run check in ShowColdStartWindow passes, so activity windows
            // can appear.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<IsAppFirstRunSetEvent>().Publish(false);
        }, TaskScheduler.FromCurrentSynchronizationContext());

        return true;
    }

    private async Task<bool> TryShowUpgrade()
    {
        // Requested for every channel; the steam branch reads result.Data without checking
        // ErrorCode.
        var result = await CheckVersionRequest.GetClientVersion();

        // Steam: a change in the stored AppVersion saves the running version. The update-content
        // dialog opens only if a previous version was stored, the running version equals the
        // server's and is greater than the stored one. All three are compared as strings. Example:
        // stored 1.2.0, running and server 1.3.0 shows it; an empty stored value only saves.
        if (Config.ProductType == Config.ProductChannel.steam)
        {
            string lastVersion = ConfigManager.Read("AppVersion");

            if (string.Compare(lastVersion, Global.Version) != 0)
            {
                ConfigManager.Save("AppVersion", Global.Version);

                if (!string.IsNullOrWhiteSpace(lastVersion) && Global.Version.CompareTo(result.Data.Version) == 0 && Global.Version.CompareTo(lastVersion) > 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_PAGE_LOAD, new JObject()
                        {
                            {"mode","show_update_content" },
                            { "Version",result.Data.Version},
                            { "IsForceInstall",result.Data.IsForceInstall}
                        });

                    result.Data.IsAutoInstall = true;
                    await (ModalDialogManager.ShowDialog(DialogType.UpgradeNormal, result.Data) as Upgrade).CloseTaskSource.Task;
                    return true;
                }
            }

            return false;
        }

        // Other channels show the dialog when the AutoUpdate value equals the running version and
        // the server's, and the value is removed first so it shows once.
        if (Global.Version.CompareTo(ConfigManager.Read("AutoUpdate")) == 0 && result.ErrorCode == 0 && Global.Version.CompareTo(result.Data.Version) == 0)
        {
            ConfigManager.Remove("AutoUpdate");

            result.Data.IsAutoInstall = true;
            VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_PAGE_LOAD, new JObject()
                        {
                            {"mode","show_update_content" },
                            { "Version",result.Data.Version},
                            { "IsForceInstall",result.Data.IsForceInstall}
                        });

            await (ModalDialogManager.ShowDialog(DialogType.UpgradeNormal, result.Data) as Upgrade).CloseTaskSource.Task;
            return true;
        }

        return false;
    }


    /// <summary>
    /// 展示活动消息
    /// </summary>
    public async void ShowColdStartWindow()
    {
        try
        {
            // Activity data is fetched only after the first run is cleared and while a token
            // exists.
            if (!ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFirstRunKey && !string.IsNullOrEmpty(Global.Token))//不是第一次启动 && token是有效的
            {
                var result = await ActivitiesInfoRequest.GetActivityPushAsync();
                if (result != null && result.ErrorCode == 0)
                {
                    foreach (var item in result.Data.ActivityList)
                    {
                        _activityListQueue.Enqueue(item);
                    }

                    foreach (var item in result.Data.SiteMessageList)
                    {
                        _activityqueue.Enqueue(item);
                    }

                    // Runs after both queues are filled, so the choice between the two windows
                    // sees all entries from this response.
                    DecideShowActivity();
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.Notification_GETDATAA_FAILURE, new JObject()
                        {
                            {"errorcode",result.ErrorCode},
                            { "errormsg",result.ErrorMessage}
                        });
                }
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "Get Activity Info Error");
        }
    }

    /// <summary>
    /// 重置活动队列
    /// </summary>
    public void ClearActivityList()
    {
        _activityListQueue.Clear();
        _activityqueue.Clear();
    }

    /// <summary>
    /// 用户更改通知窗口类型
    /// </summary>
    public void ChangeShowPopupType()
    {
        // Dropping the pending activity list makes the next decision fall through to the
        // site-message queue.
        _activityListQueue.Clear();
        DecideShowActivity();
    }

    public void DecideShowActivity()
    {
        try
        {
            // The activity list takes priority; the notice window opens only when that queue is
            // empty, and nothing opens when both are empty.
            if (_activityListQueue.Count > 0)
            {
                //显示进入游戏时弹出的活动展示窗口
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalDialogManager.ShowDialog(DialogType.LimitedPackageWindow, _activityListQueue);
                });
            }
            else if (_activityqueue.Count > 0)
            {
                //显示进入游戏时弹出的系统通知窗口
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalDialogManager.ShowDialog(DialogType.ColdStartWindow, _activityqueue);
                });
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "Show Activity Error");
        }
    }
}
