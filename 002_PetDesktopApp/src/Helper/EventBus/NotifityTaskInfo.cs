namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// 完成的任务
/// </summary>
public class NotifityTaskInfo
{
    /// <summary>
    /// Both ids default to 0 when they are not assigned.
    /// </summary>
    public int TaskId { get; set; }
    public int TaskType { get; set; }
}
