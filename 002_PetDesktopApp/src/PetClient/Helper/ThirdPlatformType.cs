namespace PetClient.Helper
{
    /// <summary>
    /// 三方登录平台，值随登录请求发给服务端（1、2 为 QQ/微信）
    /// </summary>
    public enum ThirdPlatformType
    {
        Steam = 3,
    }
}
