namespace PetDesktopApp.Helper.Status.Behavior
{
    /// <summary>
    /// 桌宠行为, 名字即动作名 ({位置}_{行为})
    /// </summary>
    public enum PetBehavior
    {
        BREATHING,
        SAYING,
        HEARING,
        SING,
        SLEEP,
        WAKE
    }
}
