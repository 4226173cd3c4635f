using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

public class OpenTaskStoryEvent : PubSubEvent<OpenStoryPageInfo>
{
}

/// <summary>
/// OpenStoryType 0: 打开 OpenStoryInfo 指定的剧情, 1: 活动剧情列表
/// </summary>
public class OpenStoryPageInfo
{
    public int OpenStoryType { get; set; }
    public string OpenStoryInfo { get; set; }
}
