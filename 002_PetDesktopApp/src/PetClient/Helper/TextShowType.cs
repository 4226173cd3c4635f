namespace PetClient.Helper
{
    /// <summary>
    /// 回复文字的显示方式: 正常 / 思考过程
    /// </summary>
    public enum TextShowType
    {
        NORMAL,
        THINKING,
    }
}
