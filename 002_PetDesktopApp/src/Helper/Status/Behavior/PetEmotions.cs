namespace PetDesktopApp.Helper.Status.Behavior
{
    /// <summary>
    /// 桌宠情绪, 名字即表情名; 回复里的 emotion 按数值对应
    /// </summary>
    public enum PetEmotions
    {
        NORMAL
    }
}
