/*
 * Shows one shared floating window that plays a web video page, or displays a local image, inside
 * a WebView2 control for the game assistant. The static Show either reuses the existing instance
 * under a lock, skipping a repeat request for the same message id, or builds a new one. A new
 * window is sized and positioned from the extra-info strings, which may be plain numbers or
 * percentages of the primary screen, with negative offsets measured from the right or bottom edge.
 * Load stores the request, injects page scripts and navigates, while OnWindowLoaded makes the
 * window non-activating and hands it to a top-most checker. Closing the window, or turning the
 * assistant switch off, runs SafeClose, which disposes the web view, drops subscriptions, clears
 * the shared instance and posts a close analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Web;
using PetClient.Helper;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control.Overlay;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using static PetDesktopApp.Helper.Chat.VolcMessageResponse;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using System.Windows.Resources;
using System.IO;
using System.Net.Http;
using Prism.Ioc;
using Prism.Events;
using System.Reflection;
using HtmlVideoExtraInfo = PetDesktopApp.Helper.Chat.VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo;

namespace PetDesktopApp.Views.GameAssistant
{
    /// <summary>
    /// VideoPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayer : Window
    {
        /// <summary>
        /// Win32 index of the extended window style, read and written through HwndHostEx in
        /// OnWindowLoaded.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Extended style bit that stops the window from becoming the foreground window when
        /// clicked, so it does not take focus from the application underneath.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;

        /// <summary>
        /// Trigger, URL and extra info from the latest Load; SafeClose reports them in the close
        /// event, and Show compares the stored message id to detect duplicates.
        /// </summary>
        private GameAssistantTriggerType _trigger;
        private string _url =string.Empty;
        private HtmlVideoExtraInfo? _extraInfo;
        /// <summary>
        /// Static lock shared by Show and OnWindowClosed so that creating or reusing the instance
        /// and tearing it down do not interleave.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// The single shared window. It is null until the first Show, and SafeClose resets it to
        /// null so the next Show builds a fresh window.
        /// </summary>
        private static VideoPlayer? _instance ;
        /// <summary>
        /// Private, so instances come only from Show. The switch subscription runs on the UI thread
        /// and is removed again in SafeClose; page messages are routed to HandleWebMessage.
        /// </summary>
        private VideoPlayer()
        {
            InitializeComponent();
            var eventAggregator = PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<GameAssistantSwitchChangeEvent>().Subscribe(OnGameAssistantSwitchChanged,ThreadOption.UIThread);
            webView.SubscribeWebMessageReceive(HandleWebMessage);
        }

        /// <summary>
        /// Image URLs are first wrapped in a local viewer page. An existing window only gets new
        /// content, while a new window is also sized, placed and reported. parentWnd is closed once
        /// the player is showing.
        /// </summary>
        public static async void Show(GameAssistantTriggerType trigger,string url, HtmlVideoExtraInfo extra, CursorWindow? parentWnd=null)
        {
            //增加本地图片黑色背景窗口
            if (IsImage(url))
            {
                // The original URL is appended unescaped as the pic query parameter of the local
                // index.html viewer.
                url = @"file:///"+FileHelper.GetImgZoomDisplayerDir()+"index.html?pic="+url;
            }
            lock (_lock)
            {
                if (_instance != null)
                {
                    // The duplicate check applies only when the current window holds a non-empty
                    // message id; if extra is null its id reads as null, which never matches, so
                    // the content loads.
                    if (!string.IsNullOrEmpty(_instance._extraInfo?.MessageClientId))
                    {
                        if (_instance._extraInfo?.MessageClientId == extra?.MessageClientId)
                        {
                            //同一个消息不处理
                            return;
                        }
                    }
                    
                    // A reused window keeps its current size and position, and no open event is
                    // posted for it.
                    _instance.Load(trigger, url, extra);
                    _instance.Show();
                    if (_instance.WindowState == WindowState.Minimized)
                    { 
                        _instance.WindowState=WindowState.Normal;
                    }
                    parentWnd?.SafeClose();
                }
                else
                {
                    _instance = new VideoPlayer();
                    // Loaded is hooked before the first Show so the style change is applied once
                    // the window handle exists.
                    _instance.Loaded+=OnWindowLoaded;
                    _instance.Load(trigger, url,extra);
                    // Registers the hotkey now, and again each time the hotkey setting-change
                    // event fires.
                    _instance.RegistGameAssistantHotKey();
                    Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>()
                        .GetEvent<MinGameAssistantHotKeyChangeEvent>()
                        .Subscribe(_instance.RegistGameAssistantHotKey);
                    //设置窗口大小/位置
                    {
                        // Size strings ending in "%" are scaled by the primary screen: "50%" on a
                        // 1920-wide screen gives 50 * 1920 / 100 = 960. Plain numbers are used as
                        // pixels, and unparsable text leaves Width unchanged.
                        if (!string.IsNullOrWhiteSpace(extra.DefaultWidth))
                        {
                            double intW = 0;
                            if (extra.DefaultWidth.EndsWith("%") && Double.TryParse(extra.DefaultWidth.Replace("%", string.Empty), out intW))
                            {
                                intW = intW * SystemParameters.FullPrimaryScreenWidth / 100;
                                _instance.Width = intW;
                            }
                            else if (Double.TryParse(extra.DefaultWidth, out intW))
                            {
                                _instance.Width = intW;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(extra.DefaultHeight))
                        {
                            double intH = 0;
                            if (extra.DefaultHeight.EndsWith("%") && Double.TryParse(extra.DefaultHeight.Replace("%", string.Empty), out intH))
                            {
                                intH = intH * SystemParameters.FullPrimaryScreenHeight / 100;
                                _instance.Height = intH;
                            }
                            else if (Double.TryParse(extra.DefaultHeight, out intH))
                            {
                                _instance.Height = intH;
                            }
                        }

                        // The minimum is applied after the default size, so a smaller default is
                        // raised to it; for example, Width 300 with MinWidth "400" ends up 400.
                        if (!string.IsNullOrWhiteSpace(extra.MinWidth))
                        {
                            double intW = 0;
                            if (extra.MinWidth.EndsWith("%") && Double.TryParse(extra.MinWidth.Replace("%", string.Empty), out intW))
                            {
                                intW = intW * SystemParameters.FullPrimaryScreenWidth / 100;
                                _instance.MinWidth = intW;
                            }
                            else if (Double.TryParse(extra.MinWidth, out intW))
                            {
                                _instance.MinWidth = intW;
                            }

                            if (!double.IsNaN(_instance.MinWidth) && _instance.Width < _instance.MinWidth)
                            {
                                _instance.Width = _instance.MinWidth;
                            }
                        }

                        // The same minimum rule applies vertically, raising Height when it is
                        // below the parsed MinHeight.
                        if (!string.IsNullOrWhiteSpace(extra.MinHeight))
                        {
                            double intH = 0;
                            if (extra.MinHeight.EndsWith("%") && Double.TryParse(extra.MinHeight.Replace("%", string.Empty), out intH))
                            {
                                intH = intH * SystemParameters.FullPrimaryScreenHeight / 100;
                                _instance.MinHeight = intH;
                            }
                            else if (Double.TryParse(extra.MinHeight, out intH))
                            {
                                _instance.MinHeight = intH;
                            }

                            if (!double.IsNaN(_instance.MinHeight) && _instance.Height < _instance.MinHeight)
                            {
                                _instance.Height = _instance.MinHeight;
                            }
                        }

                        // With no X given, the window's left edge sits at the screen's left edge.
                        if (string.IsNullOrWhiteSpace(extra.DefaultX))
                        {
                            _instance.Left = 0;
                        }
                        else
                        {
                            //以左边 _instance 为准
                            double intDefX = 0;
                            // A non-negative percentage is an offset from the left, clamped so the
                            // window stays on screen. A negative one is measured from the right
                            // edge: on a 1920 screen with a 400-wide window, "-5%" gives 1920 - 96
                            // - 400 = 1424, floored at 0.
                            if (extra.DefaultX.EndsWith("%") && Double.TryParse(extra.DefaultX.Replace("%", string.Empty), out intDefX)) //百分比定位
                            {
                                var x = intDefX * SystemParameters.FullPrimaryScreenWidth / 100;
                                if (intDefX >= 0)//左边附着 __instance 1% => 节目左边往右边1%bl
                                {
                                    x = Math.Min(x, SystemParameters.FullPrimaryScreenWidth - _instance.Width);
                                }
                                else//右边附着 _instance -1% => 节目又边往左边1%bl
                                {
                                    x = Math.Max(SystemParameters.FullPrimaryScreenWidth + x - _instance.Width, 0);
                                }

                                _instance.Left = x;

                            }
                            else if (double.TryParse(extra.DefaultX, out intDefX)) //直接设置值
                            {
                                // Pixel offsets follow the same rule: "-20" with a 400-wide window
                                // on 1920 gives 1500, and "1800" is clamped to 1920 - 400 = 1520.
                                if (intDefX >= 0)//左边附着 __instance 1% => 节目左边往右边1%bl
                                {
                                    intDefX = Math.Min(intDefX, SystemParameters.FullPrimaryScreenWidth - _instance.Width);
                                }
                                else //右边附着 _instance -1% => 节目又边往左边1%bl
                                {
                                    intDefX = Math.Max(SystemParameters.FullPrimaryScreenWidth + intDefX - _instance.Width, 0);
                                }

                                _instance.Left = intDefX;
                            }
                        }

                        // With no Y given, the window's top is placed at 320.
                        if (string.IsNullOrWhiteSpace(extra.DefaultY))
                        {
                            _instance.Top = 320;
                        }
                        else
                        {
                            //以下边 _instance 为准
                            double intDefY = 0;
                            // Vertical placement mirrors X, with non-negative values from the top
                            // and negative values from the bottom: on a 1080 screen with a
                            // 300-high window, "-10%" gives 1080 - 108 - 300 = 672.
                            if (extra.DefaultY.EndsWith("%") && Double.TryParse(extra.DefaultY.Replace("%", string.Empty), out intDefY))
                            {
                                var y = intDefY * SystemParameters.FullPrimaryScreenHeight / 100;
                                if (intDefY >= 0) //上边附着 _instance 1% => 节目左边往右边1%bl
                                {
                                    y = Math.Min(y, SystemParameters.FullPrimaryScreenHeight - _instance.Height);
                                }
                                else
                                {
                                    y = Math.Max(SystemParameters.FullPrimaryScreenHeight + y - _instance.Height, 0);
                                }

                                _instance.Top = y;
                            }
                            else if (double.TryParse(extra.DefaultY, out intDefY))
                            {
                                if (intDefY >= 0) //上边附着 _instance 1% => 节目左边往右边1%bl
                                {
                                    intDefY = Math.Min(intDefY, SystemParameters.FullPrimaryScreenHeight - _instance.Height);
                                }
                                else
                                {
                                    intDefY = Math.Max(SystemParameters.FullPrimaryScreenHeight + intDefY - _instance.Height, 0);
                                }

                                _instance.Top = intDefY;
                            }
                        }

                    }
                    _instance.Show();
                    parentWnd?.SafeClose();

                    // The open event is posted only when a new window is created. Its url is the
                    // value after image wrapping, before Load appends any time parameter.
                    VolcDataRequestManager.Instance.Post(VolcEvents.GAME_ASSISTANT_OPEN,new JObject
                    {
                        ["question"] = extra?.Question,
                        ["trigger"] = trigger.ToString(),
                        ["title"] = extra?.Title,
                        ["time"] = extra?.Time,
                        ["platform"] = extra?.Platform,
                        ["author"] = extra?.Author,
                        ["url"] = url
                    });
                }
            }
        }

        /// <summary>
        /// Registers the minimize hotkey from the settings view model on the main window, with the
        /// callback bound to the shared instance. The tip text shows the hotkey only when
        /// registration succeeds and at least one of modifier or key is non-default; otherwise the
        /// tip is cleared. "{}" in the tip is replaced by the display string.
        /// </summary>
        private  void RegistGameAssistantHotKey () 
        { 
            var setVM = PetDesktopApp.Domain.Model.Global.Container.Resolve<SetViewModel>();
            HotKeyInfo hotKeyInfo = setVM.MinGameAssistantHotKeySet;
            if(HotkeyManager.Regist(Application.Current.MainWindow,hotKeyInfo.ModifierKey,hotKeyInfo.Key,new HotkeyManager.HotKeyCallBackHanlder(_instance!.MinWindowsHotKeyHande)))
            { 
                if(hotKeyInfo.ModifierKey!=default||hotKeyInfo.Key!= default)
                { 
                    MinTipTb.Text = PetDesktopApp.Assets.LanguageSourse.Language.MinGameAssistantTip.Replace("{}", setVM.MinGameAssistantHotKeyDisplay);
                    return;
                }
            }
            MinTipTb.Text = string.Empty;
        }
        /// <summary>
        /// Publishes the shortcut interaction event first, then toggles between minimized and
        /// normal.
        /// </summary>
        void MinWindowsHotKeyHande()
        { 
            var eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<CharacterInteractiveEvent>().Publish(CharacterInteractiveType.GameMiniShortKey);
            if (this.WindowState != WindowState.Minimized)
            { 
                this.WindowState = System.Windows.WindowState.Minimized;
            }
            else
            { 
                this.WindowState=System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Both messages call MaxButtonClick, which toggles, so entering fullscreen maximizes and
        /// exiting restores as long as the window state matches the page. Any other message is
        /// ignored.
        /// </summary>
        private void HandleWebMessage(string msg)
        {
            // 全屏模式
            if (msg== "enterFullscreen")
            {
                this.MaxButtonClick(null, null);
            }
            //正常模式
            else if (msg == "exitFullscreen")
            {
                this.MaxButtonClick(null, null);
            }
        }

        /// <summary>
        /// Turning the assistant off closes the window and also tears it down directly through
        /// SafeClose.
        /// </summary>
        private void OnGameAssistantSwitchChanged(bool isGameAssistantOpen)
        {
            if (!isGameAssistantOpen)
            {
                this.Close();
                this.SafeClose();
            }
        }

        /// <summary>
        /// Stores the request before anything can fail, so later duplicate checks and the close
        /// event see it. Because the method is async void, every exception is caught here and
        /// logged.
        /// </summary>
        private async void Load(GameAssistantTriggerType trigger, string url, HtmlVideoExtraInfo extra)
        {
            try
            {
                _extraInfo = extra;
                _url = url;
                _trigger = trigger;
                string hookScript = "";
                // The hook script comes from an application resource; if that resource is missing,
                // an empty script is registered.
                StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri($"/Views/GameAssistant/HookBilibili.js", UriKind.Relative));
                if (resourceInfo != null)
                {
                    using (StreamReader sr = new StreamReader(resourceInfo.Stream))
                    {
                        hookScript = sr.ReadToEnd();
                    }
                }
                
                // Earlier scripts are removed so a reused window does not pile them up. All
                // scripts are registered before Source is set, so they run in the new document.
                this.webView.RemoveScriptsToExecuteOnDocumentCreated();
                await this.webView.AddScriptToExecuteOnDocumentCreatedAsync(hookScript);
                
                if (!string.IsNullOrEmpty(extra?.InjectJs))
                {
                    await this.webView.AddScriptToExecuteOnDocumentCreatedAsync(extra.InjectJs);
                }
                if(!string.IsNullOrWhiteSpace(extra.Time)&&extra.Time!="0")
                { 
                    if(url.Contains("?"))
                    { 
                        url = url +"&t="+extra.Time;
                    }
                    else
                    { 
                        url = url + "?t=" + extra.Time;
                    }
                }
                this.webView.Source = url;
                this.TitleTb.Text = extra.Title;
                // Any failure while setting the window title is ignored, so the rest of the header
                // still gets filled in.
                try
                {
                    this.Title = extra.Title;
                }
                catch (Exception) 
                { 
                }
                this.AuthorTb.Text = "@" + extra.Author;
                // The platform icon is shown only when Platform equals exactly "b站".
                this.PlatformIcon.Visibility = extra.Platform == "b站" ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "load video player error");
            }
        }

        /// <summary>
        /// Static so that SafeClose can detach the same delegate. It ORs the no-activate bit into
        /// the existing extended style, keeping other bits, then starts top-most checking for the
        /// handle.
        /// </summary>
        private static void OnWindowLoaded(object sender,RoutedEventArgs e) 
        {
            WindowInteropHelper window = new WindowInteropHelper(sender as Window);
            HwndHostEx.SetWindowLong(window.Handle, GWL_EXSTYLE, HwndHostEx.GetWindowLong(window.Handle, GWL_EXSTYLE)| WS_EX_NOACTIVATE);

            WindowInteropHelper _helper = new WindowInteropHelper(sender as Window);
            WindowTopMostHelper.StartTopMostCheck(_helper.Handle);
        }
 
        /// <summary>
        /// Disposes the web view, stops top-most checking, detaches Loaded and both event
        /// subscriptions, and clears the shared instance so Show creates a new window. The close
        /// event carries the last loaded values; _url is the URL without Load's time parameter.
        /// </summary>
        private void SafeClose()
        {
            this.webView.Dispose();
            WindowInteropHelper wih = new WindowInteropHelper(this);
            WindowTopMostHelper.StopTopMostCheck(wih.Handle);

            this.Loaded -= OnWindowLoaded;

            var eventAggregator = PetDesktopApp.Domain.Model.Global.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<GameAssistantSwitchChangeEvent>().Unsubscribe(OnGameAssistantSwitchChanged);
            eventAggregator.GetEvent<MinGameAssistantHotKeyChangeEvent>().Unsubscribe(RegistGameAssistantHotKey);
            _instance = null;

            VolcDataRequestManager.Instance.Post(VolcEvents.GAME_ASSISTANT_CLOSE, new JObject
            {
                ["question"] = _extraInfo?.Question,
                ["trigger"] = _trigger.ToString(),
                ["title"] = _extraInfo?.Title,
                ["time"] = _extraInfo?.Time,
                ["platform"] = _extraInfo?.Platform,
                ["author"] = _extraInfo?.Author,
                ["url"] = _url
            });
        }

        private string ConvertBilibiliUrl(string originalUrl,string t="")
        {
            // 解析原始URL
            Uri uri = new Uri(originalUrl);
            string path = uri.AbsolutePath;

            // 检查是否是bilibili的视频URL
            if (uri.Host.ToLower() != "www.bilibili.com" || !path.ToLower().StartsWith("/video/"))
            {
                if (!string.IsNullOrEmpty(t))
                {
                    return originalUrl + "&t=" + t;
                }
                return originalUrl ?? "";
            }

            // 提取BV号
            string bvid = path.Split('/')
                .SingleOrDefault(p => p.ToUpper().StartsWith("BV")) ?? "";

            // 构建新的嵌入链接
            string newUrl = $"https://player.bilibili.com/player.html?bvid={bvid}&danmaku=0";

            // 检查是否有多P视频(p参数)
            var queryParams = HttpUtility.ParseQueryString(uri.Query);
            if (!string.IsNullOrEmpty(queryParams["p"]))
            {
                newUrl += $"&p={queryParams["p"]}";
            }
            if (!string.IsNullOrEmpty(t))
            {
                newUrl += $"&t={t}";
            }
            return newUrl??"";
        }

        /// <summary>
        /// Lets a left-button press start a drag of the window.
        /// </summary>
        private void DialogWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Toggles between maximized and normal, and sets the button's Tag to the action the next
        /// click will perform.
        /// </summary>
        private void MaxButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
                this.MaxBtn.Tag = TitlebarBtnType.Maximize;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
                this.MaxBtn.Tag = TitlebarBtnType.Restore;
            }
        }
        private void MinButtonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// The extension runs from the last '.' to the end, lowercased, so "a.PNG" matches.
        /// "a.png?x=1" yields ".png?x=1" and does not match, and a URL with no dot returns false.
        /// </summary>
        private static bool IsImage(string url)
        {
            int index = url.LastIndexOf('.');
            if (index < 0)
            {
                return false;
            }
            string ext = url.Substring(index).ToLower();
            HashSet<string> imageExtensions = new HashSet<string>() {
                ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tiff", ".tif", ".ico", ".webp", ".heic", ".heif", ".svg"
            };
            return imageExtensions.Contains(ext);
        }
        /// <summary>
        /// Closing here ends in the same teardown as any other close, through OnWindowClosed.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Runs under the shared lock. It tears down the window, then unregisters the hotkey using
        /// the keys read from the stored configuration. Errors are logged rather than thrown.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            lock (_lock)
            {
                try
                {
                    this.SafeClose();

                    var configReaderProvider = PetDesktopApp.Domain.Model.Global.Container.Resolve<IConfigReaderProvider>();
                    HotkeyManager.UnRegist(Application.Current.MainWindow, configReaderProvider.GetConfig().MinGameAssistantHotKeySet.ModifierKey, configReaderProvider.GetConfig().MinGameAssistantHotKeySet.Key);
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "close video player error");
                }
            }
        }
    }
}
