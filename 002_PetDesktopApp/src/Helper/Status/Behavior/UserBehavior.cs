namespace PetDesktopApp.Helper.Status.Behavior
{
    /// <summary>
    /// 用户对桌宠的操作, 名字即动作名
    /// </summary>
    public enum UserBehavior
    {
        NORMAL,
        TapHead,
        DragUp,
        StopTalk
    }
}
