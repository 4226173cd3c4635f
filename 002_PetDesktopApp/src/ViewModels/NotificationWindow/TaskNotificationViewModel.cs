/*
 * Shows a task-reward notification built from a WebSocketInfo message and claims the reward when
 * GetCoinsCmd runs. GetCoins picks its path from TaskType: -1 opens the daily task view, -2 claims
 * the daily check-in, and zero or above finishes a task by its UserTaskID; other negative values
 * do nothing. A successful claim publishes RefreshTaskList through Prism's event aggregator, and
 * each claim outcome is reported both to VolcDataRequestManager and to DataReport.
 */
using System;
using System.Collections.Generic;
using PetDesktopApp.Control;
using PetDesktopApp.Helper.EventBus;
using DataReport = PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.Set;
using PetService.Http.TaskList;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Newtonsoft.Json.Linq;
using NAudio.Wave;
using PetDesktopApp.Helper;
using System.Windows;
using System.Windows.Input;

namespace PetDesktopApp.ViewModels.NotificationWindow
{
    public class TaskNotificationViewModel : ValidatableBindableBase
    {
        public ICommand GetCoinsCmd { get; private set; }

        private string tasknametext;
        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskNameText
        {
            get { return tasknametext; }
            set
            {
                SetProperty(ref tasknametext, value);
            }
        }
        /// <summary>
        /// Per-user task instance id; this, not TaskId, is what FinishTaskGetCoins receives.
        /// </summary>
        private int _usertaskid;
        /// <summary>
        /// 任务ID
        /// </summary>
        public int UserTaskID
        {
            get { return _usertaskid; }
            set
            {
                SetProperty(ref _usertaskid, value);
            }
        }
        /// <summary>
        /// Task definition id; it goes into every analytics event and into the RefreshTaskList
        /// payload, and for check-ins it is reported as check_in_day.
        /// </summary>
        private int _taskid;
        /// <summary>
        /// 任务ID
        /// </summary>
        public int TaskId
        {
            get { return _taskid; }
            set
            {
                SetProperty(ref _taskid, value);
            }
        }

        /// <summary>
        /// Selects the claim path in GetCoins: -1 opens the daily task view, -2 claims a check-in,
        /// zero or above finishes a task.
        /// </summary>
        private int _tasktype;
        /// <summary>
        /// 任务类型
        /// </summary>
        public int TaskType
        {
            get { return _tasktype; }
            set
            {
                SetProperty(ref _tasktype, value);
            }
        }

        /// <summary>
        /// 领取逗币数量
        /// </summary>
        private int? _coins;

        /// <summary>
        /// 领取经验数量
        /// </summary>
        private int? _exp;

        /// <summary>
        /// Copies the ids, type and reward amounts from the socket message; _coins and _exp are
        /// read only to build the item_type label in analytics.
        /// </summary>
        public TaskNotificationViewModel(WebSocketInfo webSocketInfo)
        {
            TaskId = webSocketInfo.TaskID;
            UserTaskID = webSocketInfo.UserTaskID;
            TaskType = webSocketInfo.TaskType;
            _coins = webSocketInfo.TaskCoins;
            _exp = webSocketInfo.TaskExp;
            GetCoinsCmd = new DelegateCommand(GetCoins);
        }
        /// <summary>
        /// 领取任务奖励
        /// </summary>
        public async void GetCoins()
        {
            //更新签到
            if (TaskType == -1)
            {
                // TaskType -1 claims nothing here: the sydavik product opens the task frame, and
                // any other product opens the settings dialog on its "daily" page.
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    BlankSetFrame.OpenTask(null);
                }
                else
                    ModalDialogManager.ShowDialog(DialogType.Set, "daily");
            }
            else if (TaskType == -2)
            {
                // Check-in claims take no argument; success needs a non-null result whose
                // ErrorCode is 0.
                var getres = await TaskListRequest.GetTaskCheckIn();
                if (getres?.ErrorCode == 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_GETCOINS, new JObject { { "status", "success" }, { "From", "Notification_click_get_button" }, { "TaskID", TaskId } });
                    IContainerProvider containerProvider = ContainerLocator.Container;
                    // The aggregator comes from the global ContainerLocator, since the constructor
                    // receives no container; subscribers to RefreshTaskList get the TaskId and
                    // TaskType.
                    IEventAggregator eventAggregator = containerProvider.Resolve<IEventAggregator>()!;
                    eventAggregator.GetEvent<RefreshTaskList>().Publish(new NotifityTaskInfo { TaskId = TaskId, TaskType = TaskType });
                    // item_type joins two labels: with _coins 10 and _exp null it is "逗币", with
                    // both above zero it is "逗币通行证等级", and with neither it is empty, since a null
                    // int? compared with 0 gives false.
                    DataReport.DataReporter.TrackEvent("ClaimResult", new Dictionary<string, object>
                    {
                        {"from_page", "签到弹窗"},
                        {"item_type", (_coins > 0 ? "逗币" : "") + (_exp > 0 ? "通行证等级" : "") },
                        {"check_in_day", TaskId },
                        {"is_success", true}
                    });
                }
                else
                {
                    // A failed check-in is sent to both analytics channels with the server's code
                    // and message, then written to the error log.
                    VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_GETCOINS, new JObject { { "status", "fail" }, { "From", "Notification_click_get_button" }, { "code", getres.ErrorCode }, { "message", getres.ErrorMessage }, { "TaskID", TaskId } });
                    DataReport.DataReporter.TrackEvent("ClaimResult", new Dictionary<string, object>
                    {
                        {"from_page", "签到弹窗"},
                        {"item_type", (_coins > 0 ? "逗币" : "") + (_exp > 0 ? "通行证等级" : "") },
                        {"check_in_day", TaskId },
                        {"is_success", false},
                        {"error_code", getres.ErrorCode},
                        {"error_msg", getres.ErrorMessage}
                    });
                    LogUtil.LogError($"上传用户领取逗币失败，ErrorMessage:{getres.ErrorMessage}");
                }
            }
            //新手任务
            else if (TaskType >= 0)
            {
                // Tasks of type zero or above are claimed by UserTaskID; a non-zero ErrorCode is
                // reported and logged like a failed check-in, but with from_page "任务完成通知" and
                // task_id in place of check_in_day.
                var finishResult = await TaskListRequest.FinishTaskGetCoins(UserTaskID);
                if (finishResult.ErrorCode != 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_GETCOINS, new JObject { { "status", "fail" }, { "From", "Notification_click_get_button" }, { "code", finishResult.ErrorCode }, { "message", finishResult.ErrorMessage }, { "TaskID", TaskId } });
                    LogUtil.LogError($"上传用户领取逗币失败，ErrorMessage:{finishResult.ErrorMessage}");
                    DataReport.DataReporter.TrackEvent("ClaimResult", new Dictionary<string, object>
                    {
                        {"from_page", "任务完成通知"},
                        {"item_type", (_coins > 0 ? "逗币" : "") + (_exp > 0 ? "通行证等级" : "") },
                        {"task_id", TaskId },
                        {"is_success", false},
                        {"error_code", finishResult.ErrorCode},
                        {"error_msg",finishResult.ErrorMessage }
                    });
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_GETCOINS, new JObject { { "status", "success" }, { "From", "Notification_click_get_button" }, { "TaskID", TaskId } });
                    //派发通知，任务已完成
                    IContainerProvider containerProvider = ContainerLocator.Container;
                    IEventAggregator eventAggregator = containerProvider.Resolve<IEventAggregator>()!;
                    // Success publishes the same RefreshTaskList payload shape as a check-in,
                    // carrying this task's type so a subscriber can tell the two apart.
                    eventAggregator.GetEvent<RefreshTaskList>().Publish(new NotifityTaskInfo { TaskId = TaskId, TaskType = TaskType });
                    DataReport.DataReporter.TrackEvent("ClaimResult", new Dictionary<string, object>
                    {
                        {"from_page", "任务完成通知"},
                        {"item_type", (_coins > 0 ? "逗币" : "") + (_exp > 0 ? "通行证等级" : "") },
                        {"task_id", TaskId },
                        {"is_success", true}
                    });
                }
            }
        }
    }
}
