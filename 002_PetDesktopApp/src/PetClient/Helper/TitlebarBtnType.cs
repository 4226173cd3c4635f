namespace PetClient.Helper
{
    /// <summary>
    /// 标题栏最大化按钮显示的动作
    /// </summary>
    public enum TitlebarBtnType
    {
        Maximize,
        Restore,
    }
}
