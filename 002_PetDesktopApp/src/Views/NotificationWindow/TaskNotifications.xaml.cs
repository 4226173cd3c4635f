/*
 * A toast-style notification for a task pushed as a WebSocketInfo. On load it sizes itself to the
 * screen and fills in the icon, title, and coin and experience rewards. It then sets the claim
 * button's text and enabled state from the task type and the received flag: type -1 is the
 * unfinished guide task, -2 the daily check-in, and any other value an ordinary task.
 * Event-aggregator events can switch the button to its claimed state from outside. Clicks on the
 * button, the blank area and the close button set flags that the Closed handler reads to decide
 * which click, if any, still has to be tracked.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.NotificationWindow;
using PetDesktopApp.Views.Set;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.NotificationWindow;


///任务通知
public partial class TaskNotifications : NotificationWindowBase, INotificationPresenter
{
    /// <summary>
    /// Set only by the close-button override; for a window that closed without a button or
    /// blank-area click, it tells the Closed handler whether the close button was used.
    /// </summary>
    private bool isClosedButtonClick;
    /// <summary>
    /// Set by a claim-button or blank-area click, which track their own event; while true, the
    /// Closed handler does not track again.
    /// </summary>
    private bool isClickButton;

    /// <summary>
    /// Initialized to the bottom edge of the desktop work area, which excludes the taskbar.
    /// </summary>
    public double TopFrom { get; set; }
    public WebSocketInfo TaskInfo { get; set; }
    public TaskNotifications(WebSocketInfo webSocketInfo)
    {
        InitializeComponent();
        TopFrom = SystemParameters.WorkArea.Bottom;
        DataContext = new TaskNotificationViewModel(webSocketInfo);
        TaskInfo = webSocketInfo;
        LoadUIStyle();
        // Both subscriptions use ThreadOption.UIThread because the handlers change ReceiveButton,
        // which only the UI thread may touch.
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GetCoinFormTaskWeb>().Subscribe(GetCoinToClose, ThreadOption.UIThread);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RewardTaskList>().Subscribe(GetRewardTaskList, ThreadOption.UIThread);
        Closed += TaskNotifications_Closed;
    }
    /// <summary>
    /// Chooses the background colour and the button style by product channel. The styles come from
    /// the main window's resources, so Application.Current.MainWindow must exist, and FindResource
    /// throws if a key is missing.
    /// </summary>
    void LoadUIStyle()
    {
        if (Config.ProductType == Config.ProductChannel.sydavik)
        {
            OverallBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#12181F"));
            ReceiveButton.Style = Application.Current.MainWindow.FindResource("GreenEllipseMainButton") as Style;
        }
        else
        {
            OverallBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#313442"));
            ReceiveButton.Style = Application.Current.MainWindow.FindResource("TaskNotificationCommonBlueButton") as Style;
        }
    }

    /// <summary>
    /// 获取已领取任务列表
    /// </summary>
    /// <param name="taskList">任务文本</param>
    void GetRewardTaskList(string taskList)
    {
        // The list arrives as one string, and the button switches to its claimed state when the
        // task ID's decimal text occurs anywhere in it.
        if (taskList.Contains(TaskInfo.TaskID.ToString()))
        {
            ReceiveButton.IsEnabled = false;
            ReceiveButton.Content = Assets.LanguageSourse.Language.ReceiveOver;
        }
    }



    /// <summary>
    /// Each reward row is shown only for a positive amount. A lifted nullable comparison with null
    /// is false, so null, zero or a negative value collapses the row; for example, Coins 30 with
    /// Exp null shows "+30" coins and hides experience.
    /// </summary>
    private void SetShowContent(int? Coins,int? Exp)
    {

        if (Exp > 0)
        {
            GetExp.Visibility = Visibility.Visible;
            GetExpNum.Text = $"+{Exp}";
        }
        else
        {
            GetExp.Visibility = Visibility.Collapsed;
        }

        if (Coins > 0)
        {
            GetCoins.Visibility = Visibility.Visible;
            GetCoinsNum.Text =$"+{Coins}";
        }
        else
        {
            GetCoins.Visibility = Visibility.Collapsed;
        }
    }


    /// <summary>
    /// Records the close-button path and posts the close event before the base class closes the
    /// window, so Closed can tell this apart from a window closed without any click.
    /// </summary>
    protected override void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
        isClosedButtonClick = true;
        VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_CLOSE);
        base.OnCloseButtonClick(sender, e);
    }
    /// <summary>
    /// Width and height depend on the primary screen width in device-independent units: up to 1440
    /// gives 279×68, wider gives 368×88. Any exception while filling the content is logged with
    /// both task IDs, and the base OnLoaded still runs.
    /// </summary>
    protected override void OnLoaded(object sender, RoutedEventArgs e)
    {
       
        try
        {
            var width = SystemParameters.PrimaryScreenWidth;
            if (width <= 1440)
            {
                this.Width = 279;
                this.Height = 68;
            }
            else if (width > 1440)
            {
                this.Width = 368;
                this.Height = 88;
            }
            if (sender is TaskNotifications Tn)
            {
                Tn.UpdateLayout();
                SystemSounds.Asterisk.Play();
            }
            // A Loaded handler already runs on the UI thread, so Dispatcher.Invoke runs this block
            // right away.
            Dispatcher.Invoke(() =>
            {
                if (TaskInfo.TaskType ==  -1)    //引导任务未完成
                {
                    TaskImage.Source = new BitmapImage(new Uri("/Assets/Images/Static/FirstLoginNotFinishTask.png", UriKind.Relative));
                    TaskTitle.Text = Assets.LanguageSourse.Language.ThereAreStillUnfinishedTasksAtTheMoment;
                    Grid.SetRowSpan(TaskTitle, 2);
                    SetShowContent(TaskInfo.TaskCoins, TaskInfo.TaskExp);
                    TaskTitle.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else if (TaskInfo.TaskType == -2)    //每日签到
                {
                    TaskImage.Source = new BitmapImage(new Uri("https://cdn.example/tasks_image/daily_login.png"));
                    TaskTitle.Text = Assets.LanguageSourse.Language.DailyCheckIn;
                    SetShowContent(TaskInfo.TaskCoins, TaskInfo.TaskExp);
                }
                else
                {
                    // A null icon falls back to a bundled image; RelativeOrAbsolute accepts either
                    // an application-relative path or an absolute address sent by the server.
                    TaskImage.Source = new BitmapImage(new Uri(TaskInfo.TaskIcon ?? "/Assets/Images/Static/NotificationReveal.png", UriKind.RelativeOrAbsolute));
                    TaskTitle.Text = TaskInfo.TaskTitle;
                    SetShowContent(TaskInfo.TaskCoins, TaskInfo.TaskExp);
                }
                // received 0 disables the button with the claimed text. For received 1 the
                // branches are checked in order, so -1 and -2 get their own labels before the
                // generic Receive case. Any other value leaves the button as the XAML defines it.
                if (TaskInfo.received == 0)
                {
                    this.ReceiveButton.IsEnabled = false;
                    ReceiveButton.Content = Assets.LanguageSourse.Language.ReceiveOver;
                }
                else if (TaskInfo.received == 1 && TaskInfo.TaskType == -1)    //未领取已完成的引导任务
                {
                    this.ReceiveButton.IsEnabled = true;
                    ReceiveButton.Content = Assets.LanguageSourse.Language.ViewTasks;
                }
                else if (TaskInfo.received == 1 && TaskInfo.TaskType == -2)    //未领取已完成的签到任务
                {
                    this.ReceiveButton.IsEnabled = true;
                    ReceiveButton.Content = Assets.LanguageSourse.Language.CheckIn;
                }
                else if (TaskInfo.received == 1)    //未领取已完成的主线任务
                {
                    this.ReceiveButton.IsEnabled = true;
                    ReceiveButton.Content = Assets.LanguageSourse.Language.Receive;
                }
            });
        }
        catch (Exception ex)
        {
            LogUtil.LogError($"TaskID:{TaskInfo.TaskID}\n UserTaskID:{TaskInfo.UserTaskID}  \n Notification Show Error:{ex.ToString()}");
        }
       
        
        base.OnLoaded(sender, e);
    }

    /// <summary>
    /// A mouse press that reaches the window counts as a blank-area click: it sets isClickButton
    /// and tracks the click. For every task type except -1 it then opens the task, through
    /// BlankSetFrame on the sydavik channel or through the settings dialog otherwise.
    /// </summary>
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        isClickButton = true;
        VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_VACANTAREA);
        ReportTaskNotificationClick("点击空白区域");
        base.OnMouseDown(e);
        if(TaskInfo.TaskType != -1)
        {
            if(Config.ProductType == Config.ProductChannel.sydavik)
            {
                BlankSetFrame.OpenTask(TaskInfo.TaskID);
            }else
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the coin event before the base closing animation, so a later event for
    /// this task does not touch this window's button.
    /// </summary>
    protected override void AnimationClose()
    {
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GetCoinFormTaskWeb>().Unsubscribe(GetCoinToClose);  
        base.AnimationClose();
    }

    /// <summary>
    /// Disables the button before the animated close starts, so a second click during the animation
    /// has no effect.
    /// </summary>
    async void ReceiveCmd(object sender, RoutedEventArgs e)
    {
        isClickButton = true;
        ReportTaskNotificationClick("点击按钮");

        this.ReceiveButton.IsEnabled = false;
        ReceiveButton.Content = Assets.LanguageSourse.Language.ReceiveOver;

        this.AnimationClose();
    }


    /// <summary>
    /// 刷新主界面-金币数量
    /// </summary>
    /// <param name="taskid"></param>
    private void GetCoinToClose( int taskid)
    {
        // Only the notification whose task ID matches the event switches to the claimed state.
        if(taskid == TaskInfo.TaskID)
        {
            ReceiveButton.IsEnabled = false;
            ReceiveButton.Content = Assets.LanguageSourse.Language.ReceiveOver;
        }
    }
    /// <summary>
    /// Tracks a click only when neither the claim button nor the blank area was clicked; the action
    /// names the close button if isClosedButtonClick is set and otherwise records that no click
    /// happened.
    /// </summary>
    private void TaskNotifications_Closed(object? sender, EventArgs e)
    {
        if (!isClickButton)
        {
            ReportTaskNotificationClick(isClosedButtonClick ? "点击关闭按钮" : "无点击事件");
        }
    }


    /// <summary>
    /// Builds page, button type and click type arguments from the task type, adding the task ID
    /// only for ordinary tasks, then tracks the ClaimButtonClick event.
    /// </summary>
    private void ReportTaskNotificationClick(string action)
    {
        var args = new Dictionary<string, object>();
        if(TaskInfo.TaskType == -1)
        {
            args.Add("from_page", "有任务待完成通知");
            args.Add("button_type", "查看任务");
        }
        else if(TaskInfo.TaskType == -2)
        {
            args.Add("from_page", "签到弹窗");
            args.Add("button_type", "签到");
        }
        else
        {
            args.Add("from_page", "任务完成");
            args.Add("button_type", "领取");
            args.Add("task_id", TaskInfo.TaskID);
        }
        args.Add("click_type", action);

        DataReporter.TrackEvent("ClaimButtonClick");

    }



}
