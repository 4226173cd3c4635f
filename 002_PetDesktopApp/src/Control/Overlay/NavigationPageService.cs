using PetDesktopApp.Helper;
using PetDesktopApp.Views.Set;
using Wpf.Ui;

namespace PetDesktopApp.Control.Overlay;

/// <summary>
/// 设置窗口的页面: 登记过的页面类型在同一个网页控件里打开对应地址, 其他类型直接创建
/// </summary>
public class NavigationPageService : IPageService, IDisposable
{
    /// <summary>
    /// Page type to web config. Registering a type again replaces its config.
    /// </summary>
    private readonly Dictionary<Type, WebviewPageConfig> webPages = new Dictionary<Type, WebviewPageConfig>();
    private CommonWebviewPage webview;
    private WebviewPageConfig current;

    public void Regist(Type pageType, WebviewPageConfig config)
    {
        webPages[pageType] = config;
    }

    /// <summary>
    /// 网页控件, 还没打开过网页时为 null
    /// </summary>
    public CommonWebviewPage GetWebview() => webview;

    public T GetPage<T>() where T : class => GetPage(typeof(T)) as T;

    /// <summary>
    /// The previous web page is always left first, even when the new page is a native one.
    /// </summary>
    public FrameworkElement GetPage(Type pageType)
    {
        Leave();
        if (!webPages.TryGetValue(pageType, out var config))
        {
            // Unregistered types need a public parameterless constructor. Non-FrameworkElement
            // types give null.
            return Activator.CreateInstance(pageType) as FrameworkElement;
        }
        current = config;
        // One web control is created on first use and reused for every web page.
        webview ??= new CommonWebviewPage();
        // Url wins over UrlBuild. UrlBuild runs on every open, so it can change the address each
        // time.
        webview.Navigate(config.Url ?? config.UrlBuild(), null, config.OnNavigated);
        return webview;
    }

    private void Leave()
    {
        // OnLeaved gets the shared control before the next page navigates it.
        current?.OnLeaved?.Invoke(webview);
        current = null;
    }

    /// <summary>
    /// Runs the current page's OnLeaved before the control is disposed.
    /// </summary>
    public void Dispose()
    {
        Leave();
        webview?.Dispose();
        webview = null;
    }
}

/// <summary>
/// 网页页面: 固定地址 Url 或每次打开时生成地址 UrlBuild, 打开后/离开时的回调
/// </summary>
public class WebviewPageConfig
{
    public Uri Url { get; set; }

    public Func<Uri> UrlBuild { get; set; }

    public Action<ICommonWebView> OnNavigated { get; set; }

    public Action<ICommonWebView> OnLeaved { get; set; }
}
