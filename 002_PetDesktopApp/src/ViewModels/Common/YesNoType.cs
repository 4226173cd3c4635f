namespace PetDesktopApp.ViewModels.Common
{
    /// <summary>
    /// 是/否选择; 默认值为 No
    /// </summary>
    public enum YesNoType
    {
        No,
        Yes
    }
}
