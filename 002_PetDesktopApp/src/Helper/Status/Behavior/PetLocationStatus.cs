namespace PetDesktopApp.Helper.Status.Behavior
{
    /// <summary>
    /// 桌宠位置, 名字即动作前缀; Normal 即不在屏幕边缘, 与 CENTER 同值 (CENTER 在前, ToString 得 "CENTER")
    /// </summary>
    public enum PetLocationStatus
    {
        NULL,
        CENTER,
        Normal = CENTER,
        LEFT,
        RIGHT
    }
}
