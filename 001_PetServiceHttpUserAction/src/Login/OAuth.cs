namespace PetService.Http.Login
{
    /// <summary>
    /// 三方授权登录与绑定; type: 1 QQ, 2 微信
    /// </summary>
    public static class OAuth
    {
        public static Task<HttpBaseResponse<Response>> GoogleLogin(string state, string code, string redirectUri, string codeVerifier)
        {
            // codeVerifier is the PKCE verifier paired with the challenge used when code was
            // issued. redirectUri must be the same one used in that authorization request.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.GoogleLoginAPI, new { state, code, redirect_uri = redirectUri, code_verifier = codeVerifier }, null);
        }

        public static Task<HttpBaseResponse<Response>> QQOrWXLogin(int type, string code)
        {
            // type uses the same codes as UnbindQQOrWXInterface: 1 QQ, 2 WeChat.
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.QQOrWXLoginAPI, new { type, code }, null);
        }

        public static Task<HttpBaseResponse<object>> QQOrWXBind(int type, string code)
        {
            return HttpManager.Instance.PostAsync<object>(LoginHttpUrl.QQOrWXBindAPI, new { type, code }, null);
        }
    }

    /// <summary>
    /// 退出登录、注销账号
    /// </summary>
    public class Logout
    {
        public static Task RequestAsync()
        {
            // Returned as a plain Task, so callers cannot read the response.
            return HttpManager.Instance.PostAsync<object>(LoginHttpUrl.LogoutAPI, null, null);
        }

        public static Task AccountDeletionAsync()
        {
            return HttpManager.Instance.PostAsync<object>(LoginHttpUrl.AccountDeletionAPI, null, null);
        }
    }
}
