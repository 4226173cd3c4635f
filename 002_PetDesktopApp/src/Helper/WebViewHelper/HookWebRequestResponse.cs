namespace PetDesktopApp.Helper.WebViewHelper
{
    /// <summary>
    /// 拦截到的网页请求由本地返回的内容
    /// </summary>
    public class HookWebRequestResponse
    {
        public Stream Content { get; set; }

        public string MimeType { get; set; }
    }
}
