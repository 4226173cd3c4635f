/*
 * Hosts the WebView2 page that renders the Live2D character, and relays JSON messages between that
 * page and the rest of the app. It also moves the window by dragging, docks it to the screen
 * edges, toggles the circle menu, reports touch and power actions to the server, and plays GIF
 * overlays. SourceInitialized calls WebViewInit, which routes incoming page messages through
 * ReviceCmdFromLive2d into ProcessComplexMessage, a switch on the "command" field. Outgoing
 * commands from Live2DWebCmdManager go through PushCmdToLive2d, which serializes them to JSON and
 * posts them to the page. Several pieces of state are shared. The mouse handlers and a background
 * long-click task share mouseState; the model_end_load handler and PushCmdToLive2d share
 * IsModelOutEnd and DelayLive2dMotionCmd. PlayGifCmd and GifPlayCompleted share the static
 * _giflist queue under _lock.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Control.Overlay;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.GifAnimate;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Live2D;
using PetDesktopApp.Helper.PowerNotification;
using PetDesktopApp.Helper.ServerPush;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Helper.WebViewHelper;
using PetDesktopApp.ViewModels;
using PetDesktopApp.Web;
using PetDesktopApp.Views.Set;
using PetService.Http;
using PetService.Http.Activity;
using PetService.Http.Character;
using static PetService.Http.Login.User;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using PetDesktopApp.Helper.WebViewHelper;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using PetDesktopApp.Helper.Volc.data;

namespace PetDesktopApp.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tells a single click from a double click on the barrage. A left press starts this 200 ms
        /// timer. If a double click arrives first, BarrageMouseDoubleClick stops the timer and
        /// opens chat; otherwise Elapsed fires BarrageClickTick on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer barrageClickWaitTimer;

        /// <summary>
        /// Static, so every window shares it. It serializes draining _giflist and adding images to
        /// the GIF grids in PlayGifCmd and GifPlayCompleted.
        /// </summary>
        private static readonly object _lock = new Object();

        /// <summary>
        /// Maps a GIFStyle of 1 to 3 to the style resource key that PlayGifCmd passes to
        /// FindResource. A GIFStyle of 0 is turned into 1 before the lookup; any other value
        /// missing from this map throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> ImageStyleDictionary = new Dictionary<int, string>()
        {
            {1,"gifImageLittleStyle"},
            {2,"gifImageMidStyle" },
            {3,"gifImageBigStyle" }
        };

        /// <summary>
        /// Holds the GIF Image elements currently on screen. PlayGifCmd enqueues into it; both the
        /// start of the next PlayGifCmd and any animation completion drain it completely.
        /// </summary>
        public static ConcurrentQueue<Image> _giflist = new ConcurrentQueue<Image>();

        /// <summary>
        /// Caches the inner model package opened for one model, so that later requests whose URL
        /// contains its Key skip the unzip and hash check. It is disposed and replaced when a URL
        /// for a different model arrives.
        /// </summary>
        private ZipHelper live2dZipHelper;

        private Webview2ClickThroughPreventer webview2ClickThroughPreventer;

        /// <summary>
        /// The offset in a model request URL just after "live2d/model/{UserId}/". HookLive2dRequest
        /// sets it when it opens a package and reuses it for every later request served from the
        /// cached package.
        /// </summary>
        private int beginPos;

        /// <summary>
        /// The order of steps matters here. The WebView2 check runs before InitializeComponent, and
        /// the click-through preventer is created after it because it needs CharatorWebView and
        /// charactorBkImg from the XAML.
        /// </summary>
        public MainWindow( )
        {
            #region 安装webview2

            // Running the check in Task.Run and reading Result blocks the constructor until the
            // check finishes. Any awaits inside the check continue on the thread pool, not on the
            // blocked UI thread.
            if (Task.Run(() => WebView2AutoInstaller.IsNeedInstallOrUpdateWebview2()).Result)
            {
                // Shows a tip window and hands it the repair routine as the action to run.
                IndicateWindow.ShowWindow(global::PetDesktopApp.Assets.LanguageSourse.Language.webview2_autoinstall_tip,
                    () => WebView2AutoInstaller.Webview2Repair());
            }

            #endregion

            InitializeComponent();
            // The later handlers cast DataContext to MainWindowViewModel without a null check, so
            // this resolve must succeed.
            DataContext = ContainerLocator.Container.Resolve<MainWindowViewModel>();

            //穿透形象webview2,放在初始化之后
            webview2ClickThroughPreventer = new Webview2ClickThroughPreventer(CharatorWebView,charactorBkImg);

            // The tray icon is read from an embedded application resource stream rather than from
            // a file on disk.
            var iconUri = new Uri("/Assets/Images/Icons/tray_brinoro.ico", UriKind.RelativeOrAbsolute);
            myNotifyIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(iconUri).Stream);

            CharatorWebView.SetHookWebResourceRequested("file://", HookLive2dRequest);

            // The subscription uses the UI thread because ProcessAppShowOrHide changes Visibility.
            Global.Container.Resolve<IEventAggregator>()
                .GetEvent<AppRunModeChangedEvent>()
                .Subscribe(ProcessAppShowOrHide, ThreadOption.UIThread);

            #region 判断是否为聊天栏

            // 200 ms is the window in which a second click counts as a double click instead of a
            // single barrage click.
            this.barrageClickWaitTimer = new System.Timers.Timer(TimeSpan.FromMilliseconds(200));
            barrageClickWaitTimer.Elapsed += new ElapsedEventHandler(this.BarrageClickTick);

            #endregion

            #region 打开关闭彩蛋功能

            // A right click on the value panel runs the same toggle handler as a right click on
            // the window.
            this.ValuePanel.MouseRightButtonDown += Window_MouseRightButtonDown;

            #endregion

            #region 切换始终前台

            // Takes the first topmost state from the config; the subscription below keeps it in
            // sync when the setting changes.
            scrapWallPopup.IsTopMost = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsCharactorTopmost;
            Global.Container.Resolve<IEventAggregator>()
                .GetEvent<CharactorTopMostChangeEvent>()
                .Subscribe((isTopMost) =>
                {
                    this.scrapWallPopup.IsTopMost = isTopMost;
                }, ThreadOption.UIThread);

            #endregion

            #region GIF图片切换

            // GIF requests that arrive in any mode other than Normal are dropped, not queued.
            Global.Container.Resolve<IEventAggregator>()
                .GetEvent<PlayGifEvent>()
                .Subscribe(async gif => {
                    if (Global.RunModel == RunMode.Normal) //表现层模式是普通。
                        await PlayGifCmd(gif);
                }, ThreadOption.UIThread);

            #endregion


            #region 系统唤醒和睡眠事件监听

            // Regist takes two callbacks: the first runs on suspend, the second on resume. Each
            // sets Global.SystemPowerStatus before reporting and publishing, so subscribers that
            // read the global see the new state. Exceptions are logged and not rethrown.
            PoweSuspendResumeNotification.Regist(() =>
            {
                LogUtil.LogInfo($"系统正在暂停运行，进入睡眠模式", true);
                Global.SystemPowerStatus = Helper.EventBus.SystemPowerStatus.Suspend;
                try
                {
                    // The report is skipped when nobody is logged in; ReportUserPowerStatus checks
                    // the token again itself.
                    if (!string.IsNullOrEmpty(Global.Token))
                        ReportUserPowerStatus(UserActionType.Suspend);

                    Global.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>()
                        .Publish(Helper.EventBus.SystemPowerStatus.Suspend);
                }
                catch (Exception sleep_e)
                {
                    LogUtil.LogError(sleep_e, $"Power Error：");
                }
            }, () =>
            {
                Global.SystemPowerStatus = Helper.EventBus.SystemPowerStatus.Resume;
                LogUtil.LogInfo($"系统正在从低功耗状态自动恢复。", true);
                try
                {
                    if (!string.IsNullOrEmpty(Global.Token))
                        ReportUserPowerStatus(UserActionType.Resume);

                    Global.Container.Resolve<IEventAggregator>().GetEvent<SystemPowerEvent>()
                        .Publish(Helper.EventBus.SystemPowerStatus.Resume);
                }
                catch (Exception res_e)
                {
                    LogUtil.LogError(res_e, $"Power Error");
                }
            });

            #endregion
        }

        /// <summary>
        /// Normal mode restarts Live2D rendering and shows the window. Every other mode stops
        /// rendering and collapses the window, so the hidden page does no drawing.
        /// </summary>
        private void ProcessAppShowOrHide(RunMode runMode)
        {
            if (runMode == RunMode.Normal)
            {
                Live2DWebCmdManager.Instance.Push(new Live2DWebCmd {MotionCmd = "StartLive2dRendering"});
                this.Visibility = Visibility.Visible;
            }
            else
            {
                Live2DWebCmdManager.Instance.Push(new Live2DWebCmd() { MotionCmd = "StopLive2dRendering" });
                this.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The last power status passed in. A repeat of the same status is ignored. Example:
        /// Suspend then Suspend sends one report; Suspend then Resume within 10 s cancels the
        /// Suspend report, and only Resume is sent.
        /// </summary>
        private UserActionType? ScreenType;
        /// <summary>
        /// 上报娇娇状态
        /// </summary>
        /// <param name="screenStatus"></param>
        private CancellationTokenSource? _reportUserPowerStatusTokenSource;
        /// <summary>
        /// Debounces power reports: each call cancels the pending one and waits 10 s before
        /// sending. Because ContinueWith with an async lambda yields a Task&lt;Task&gt;, the await
        /// completes once the lambda reaches its first await. The retry loop then carries on
        /// outside this try block. A cancelled delay also cancels the continuation, which surfaces
        /// here as TaskCanceledException and is ignored.
        /// </summary>
        private async void ReportUserPowerStatus(UserActionType screenStatus)
        {
            try
            {

                if (string.IsNullOrEmpty(Global.Token))
                    return;
                if (ScreenType == screenStatus) return;
                ScreenType = screenStatus;
                
                // Cancelling the previous source stops its delay or continuation, so only the
                // latest status reaches the server.
                if (_reportUserPowerStatusTokenSource != null)
                    _reportUserPowerStatusTokenSource?.Cancel();
                _reportUserPowerStatusTokenSource = new CancellationTokenSource();
                await Task.Delay(TimeSpan.FromSeconds(10),
                    _reportUserPowerStatusTokenSource.Token).ContinueWith(
                    async t =>
                    {
                        if (!t.IsCanceled && !string.IsNullOrEmpty(Global.Token))
                        {
                            HttpBaseResponse<NullResponse> res = null;
                            // Makes at most five attempts. res?.ErrorCode is null when res is
                            // null, and null != 0 is true, so a missing response counts as a
                            // failure the same way a non-zero code does.
                            for (int i = 0; i < 5 && (res == null || res?.ErrorCode != 0); i++)
                            {
                                res = await PetService.Http.Login.User.ReportUserAction
                                (
                                    screenStatus,
                                   Global.CurrentCharaterId.ToString(),
                                    null,
                                    (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                                );
                                // Waits 10 s after every failed attempt, the fifth included.
                                // Example: five failures take about 10 s of debounce plus 50 s of
                                // waits, plus the request times, before the failure event is
                                // posted.
                                if (res?.ErrorCode != 0)
                                {
                                    await Task.Delay(10000);
                                }

                            }

                            // Reached after the loop. A non-zero code here means all five attempts
                            // failed, and the last code and message are posted as a failure event.
                            if (res?.ErrorCode != 0)
                            {
                                VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE,
                                    new JObject
                                    {
                                        ["report_type"] = screenStatus.ToString(),
                                        ["code"] = res.ErrorCode,
                                        ["msg"] = res.ErrorMessage,
                                    });
                            }
                        }
                    }, _reportUserPowerStatusTokenSource.Token);
            }
            catch (TaskCanceledException _){}
            catch (Exception e)
            {
                LogUtil.LogError(e, $"ReportUserPowerStatus Error:");
            }
        }

        /// <summary>
        /// 用户使用角色时间 2024-1-12
        /// </summary>
        private DateTime _userUseCharacterTime;


        /// <summary>
        /// The point inside the window where the left press happened. OnMouseMove shifts the window
        /// by the pointer's distance from this point, so the grabbed spot stays under the cursor.
        /// </summary>
        private Nullable<Point> mouseOffset; //点击鼠标后 记录的点击位置
        /// <summary>
        /// Press state shared with the thread-pool long-click task, so it is changed through
        /// Interlocked: 0 means pressed and waiting, 1 means long press reached and dragging, 2
        /// means released after a drag.
        /// </summary>
        private long mouseState;
        /// <summary>
        /// Cancels the pending 200 ms long-click check when the button is released early.
        /// LongClickCancelToken and LongClickCheckTask let Window_MouseUp tell whether that check
        /// is still running.
        /// </summary>
        private CancellationTokenSource? LongClickTokenSource;
        private CancellationToken LongClickCancelToken;
        private Task LongClickCheckTask;
        /// <summary>
        /// Presses that start on text, buttons, toggles, presenters, item lists or runs are
        /// ignored, so those controls keep working without starting a drag. A null argument stands
        /// for a call made from code and uses the current cursor position. Only the left button
        /// starts tracking.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e != null && (
                    e.Source is TextBlock
                    || e.Source is System.Windows.Controls.Button
                    || e.Source is ToggleButton
                    || e.Source is ContentPresenter
                    || e.Source is ItemsControl
                    || e.Source is Run
                ))
                return;

            if (e == null || e.ChangedButton == MouseButton.Left)
                CloseCirclePanel();
            
            if (e == null || e.ChangedButton == MouseButton.Left)
            {
                // Capturing the mouse keeps MouseMove and MouseUp coming to this window even after
                // the pointer leaves it during a drag.
                this.CaptureMouse();
                lock (this)
                {
                    // Resetting the state to 0 lets LongClick's CompareExchange(1, 0) succeed for
                    // this press.
                    Interlocked.Exchange(ref mouseState, 0L);
                }

                if (e == null)
                {
                    // No event position is available, so the screen cursor position is converted
                    // into window coordinates.
                    Point mousePosition = WindowHelper.GetMousePosition();
                    mouseOffset = this.PointFromScreen(mousePosition);
                }
                else
                {
                    mouseOffset = e.GetPosition(this);
                }
                // Starts the 200 ms timer that turns this press into a drag if the button is still
                // down when it ends.
                LongClickCheckTask = this.StartLongClickCheck();
            }
        }

        /// <summary>
        /// 双击打开聊天框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarrageMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Stopping the timer keeps the pending single-click command from also firing for the
            // presses that made up this double click.
            barrageClickWaitTimer.Stop();
            e.Handled = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (DataContext as MainWindowViewModel).ShowChatCmd.Execute(null);
            }));
        }

        /// <summary>
        /// 点击执行的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarrageClickTick(object sender, EventArgs e)
        {
            // System.Timers.Timer repeats by default, so stopping it makes one press yield one
            // click. The command must run on the UI thread, hence Dispatcher.Invoke from the timer
            // thread.
            barrageClickWaitTimer.Stop();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (DataContext as MainWindowViewModel).BarrageClickCmd.Execute(null);
            }));
        }

        private void BarrageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            barrageClickWaitTimer.Start();
        }
    
        /// <summary>
        /// Cancels any earlier check and starts a 200 ms delay. If the delay finishes uncancelled,
        /// LongClick runs on the continuation's thread, which is not the UI thread when started
        /// from this event handler.
        /// </summary>
        private Task StartLongClickCheck()
        {
            LongClickTokenSource?.Cancel();
            LongClickTokenSource = new CancellationTokenSource();
            LongClickCancelToken = LongClickTokenSource.Token;
            return Task.Delay(TimeSpan.FromMilliseconds(200), LongClickCancelToken).ContinueWith((t) =>
            {
                if (!t.IsCanceled)
                {
                    lock (t)
                    {
                        this.LongClick();
                    }
                }
            });
        }

        /// <summary>
        /// Moves the state from 0 to 1 only if it is still 0, so the DragUp behavior is pushed at
        /// most once per press. If a release has already set 2, nothing happens.
        /// </summary>
        private void LongClick()
        {
            if (Interlocked.CompareExchange(ref mouseState, 1, 0) == 0L)
            {
                Helper.Status.Behavior.UserBehaviorManager.Instance.Push(Helper.Status.Behavior.UserBehavior.DragUp);
            }
        }

        /// <summary>
        /// The lock is the same one Window_MouseDown takes around its state reset. A release before
        /// the 200 ms check finishes cancels it, the state stays 0, and the press counts as a plain
        /// click.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            lock (this)
            {
                //適用於滑鼠按下和放開的座標不同，這時要判斷滑鼠是放開還是拖曳，才知道該開啟菜單還是搬形象
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Released)
                {
                    this.ReleaseMouseCapture();
                    // CanBeCanceled is true for any token taken from a CancellationTokenSource, so
                    // the deciding test is whether the check task is still pending.
                    if (LongClickCheckTask?.IsCompleted == false && LongClickCancelToken.CanBeCanceled)
                    {
                        LongClickTokenSource?.Cancel();
                    }
                    else
                    {
                        CalculateVPLocationWhenDragDown();//判断是否拖拽出飞屏
                        // This comes after the docking check, because
                        // CalculateVPLocationWhenDragDown acts only while the state is still 1.
                        // Setting 2 also stops OnMouseMove from moving the window.
                        Interlocked.Exchange(ref mouseState, 2L);
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The window moves only while dragging and holding the left button. Example: pressed
            // at (40, 60) inside the window and pointer now at (55, 58) gives Left += 15 and Top
            // -= 2. After the move the pointer is back at (40, 60) relative to the window.
            // mouseOffset is always set before the state can reach 1.
            if (e.LeftButton == MouseButtonState.Pressed && mouseState == 1)
            {
                var point = e.GetPosition(this);
                var deltaX = point.X - mouseOffset.Value.X;
                var deltaY = point.Y - mouseOffset.Value.Y;

                this.Left = this.Left + deltaX;
                this.Top = this.Top + deltaY;
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Screen bounds used for docking, filled in on the first drop. The left bound stays 0, and
        /// the right bound is the work-area width.
        /// </summary>
        public double ScreenRightP = 0;  //不知为什么放到初始化里去就不对了
        public double ScreenLeftP = 0;
        private double _AppW;
        /// <summary>
        /// The Left value past which a drop docks to the right edge. It is computed once, from the
        /// window width at the first drop.
        /// </summary>
        private double _ClampRightStartP = 0;//右飞屏检测圆点
        /// <summary>
        /// Runs on release and checks the window position only after a drag (state 1). Example: a
        /// work area 1920 wide and a window 300 wide give a threshold of 1920 − 100 − 100 = 1720.
        /// Left &gt; 1720 docks right at Left = 1765. Left &lt; −100 docks left at Left = 150 − 300
        /// = −150. Any other position closes the popup and reports CENTER. Widths cached on the
        /// first call are not refreshed later.
        /// </summary>
        public void CalculateVPLocationWhenDragDown()
        {
            var currentwin = Application.Current.MainWindow;
            _AppW = currentwin.ActualWidth; 
            if (ScreenRightP <= 0)
            {
                ScreenLeftP = 0;
                ScreenRightP = SystemParameters.WorkArea.Width;  //这里修复了仅在缩放125%时有效。
            }
            if (_ClampRightStartP == 0)
            {
                _ClampRightStartP = _AppW / 3;
                _ClampRightStartP = ScreenRightP - _ClampRightStartP - _ClampRightStartP;   //判断是否移到飞屏区的圆点
            }


            if (Interlocked.Read(ref mouseState) == 1)
            {
                if (this.Left > _ClampRightStartP)
                {
                    // Opens the side popup on the inner side of the docked pet, shifted by a fixed
                    // offset. PetLocationStatusManager then records which edge holds the pet.
                    scrapWallPopup.IsOpen = true;
                    scrapWallPopup.Placement = PlacementMode.Left;
                    scrapWallPopup.HorizontalOffset = 50;

                    PetLocationStatusManager.Instance.Push(PetLocationStatus.RIGHT);

                    this.Left = ScreenRightP - 155;

                    return;
                }
                else if (_AppW / 3 + this.Left < ScreenLeftP)
                {
                    scrapWallPopup.IsOpen = true;
                    scrapWallPopup.Placement = PlacementMode.Right;
                    scrapWallPopup.HorizontalOffset = -50;

                    PetLocationStatusManager.Instance.Push(PetLocationStatus.LEFT);

                    this.Left = ScreenLeftP + 150 - this.ActualWidth;

                    return;
                }

                scrapWallPopup.IsOpen = false;
                PetLocationStatusManager.Instance.Push(PetLocationStatus.CENTER);
            }
        }



        /// <summary>
        /// Collapses the circle panel if it is open. The chat box stays visible while its input has
        /// focus (InputTbFocusState.Item1) and is collapsed otherwise.
        /// </summary>
        internal void CloseCirclePanel()
        {
            if (CirclePanel.Visibility == Visibility.Visible)
            {
                CirclePanel.Visibility = Visibility.Collapsed;
                var vm = this.DataContext as MainWindowViewModel;

                if (!vm.InputTbFocusState.Item1)
                    vm.ChatTextBoxVisibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Toggles the circle panel. It opens only while the pet sits in the CENTER location, so a
        /// docked pet gets no menu. Opening publishes CirclePanelShowEvent and shows the chat box.
        /// Closing hides the chat box unless its input has focus.
        /// </summary>
        private void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindowViewModel mvm = this.DataContext as MainWindowViewModel;
            if (CirclePanel.Visibility != Visibility.Visible)
            {
                if (PetLocationStatusManager.Instance.Statue == Helper.Status.Behavior.PetLocationStatus.CENTER)
                {
                    CirclePanel.Visibility = Visibility.Visible;
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CirclePanelShowEvent>().Publish();
                    if (mvm.ChatTextBoxVisibility != Visibility.Visible)
                    {
                        mvm.ChatTextBoxVisibility = Visibility.Visible;
                    }

                }
            }
            else
            {
                CirclePanel.Visibility = Visibility.Collapsed;
                if (!mvm.InputTbFocusState.Item1)
                {
                    mvm.ChatTextBoxVisibility = Visibility.Collapsed;
                }

            }
            e.Handled = true; //数值面板与窗口都订阅了右键，只切换一次
        }

        /// <summary>
        /// Maps a touched area name from the page to an action type; unknown names return at once.
        /// Only Head and Body reach the server. The other areas set a type but leave
        /// lipIsNeedReportServer false, so nothing is sent. A non-zero response code is posted as a
        /// failure event and logged.
        /// </summary>
        private async void ReportUserActionTouchModel(string areaName)
        {
            if (string.IsNullOrEmpty(Global.Token))
                return;
            bool lipIsNeedReportServer = false;
            var type = UserActionType.Unknown;
            switch (areaName)
            {

                // 显示，  Head 为摸头行为
                case "Head":
                    type = UserActionType.TouchHead;
                    lipIsNeedReportServer = true;
                    break;
                // 显示。Body 为摸身体
                case "Body":
                    type = UserActionType.TouchBody;
                    lipIsNeedReportServer = true;
                    break;
                // 大腿 TouchBigLeg 
                case  "leg":
                    type = UserActionType.TouchBigLeg;
                    break;
                // 大腿 TouchBigLeg 
                case "leg2":
                    type = UserActionType.TouchBigLeg2;
                    break;
                //2024-01-03:24:19 新增,左手,右手
                case "hl":
                    type = UserActionType.TouchHandL;
                    break;
                case "hr":
                    type = UserActionType.TouchHandR;
                    break;
                //2024-01-04新增，胸部
                case "bra":
                    type = UserActionType.TouchBadyAttribute;
                    break;
                default:
                    return;
            }
            if (lipIsNeedReportServer)
            {
                var response = await PetService.Http.Login.User.ReportUserAction
                (
                   type,
                   Global.CurrentCharaterId.ToString(),
                    null,
                    (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                );
                if (response.ErrorCode != 0)
                {
                    var msg = $"上报用户摸头行为推送失败：{response.ErrorCode},{response.ErrorMessage}";
                    VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE,
                        new JObject
                        {
                            ["report_type"] = type.ToString(),
                            ["msg"] = msg,
                        });
                    LogUtil.LogError(new Exception(msg), msg);
                }
            }

                
        }

        /// <summary>
        /// Losing activation closes the circle panel under the same rule as CloseCirclePanel. The
        /// chat box is hidden only if it is showing and its input lacks focus.
        /// </summary>
        private void WindowDeactivated(object sender, EventArgs e)
        {
            if (CirclePanel.Visibility == Visibility.Visible)
            {
                CirclePanel.Visibility = Visibility.Collapsed;
                var vm = this.DataContext as MainWindowViewModel;
                if (vm.ChatTextBoxVisibility == Visibility.Visible && !vm.InputTbFocusState.Item1)
                    vm.ChatTextBoxVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 从本地加密模型包中读取live2d资源
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private HookWebRequestResponse HookLive2dRequest(string url)
        {
            string modelPrefix = "live2d/model/";
            if (!url.Contains(modelPrefix))
                return null;

            string path = url;
            // The package is reopened on the first request and whenever the URL no longer contains
            // the cached helper's Key; otherwise the cached package and beginPos are reused.
            if (live2dZipHelper == null || !url.Contains(live2dZipHelper.Key))
            {
                // Example: UserId 42 and ".../live2d/model/42/abc123/model.json". The search finds
                // "live2d/model/42/", and beginPos = index + 13 + 2 + 1, which points at "abc123".
                beginPos = path.IndexOf($"{modelPrefix}{Global.UserId}/");
                beginPos = beginPos + modelPrefix.Length + Global.UserId.ToString().Length + 1;
                live2dZipHelper?.Dispose();
                live2dZipHelper = null;

                // The md5 runs from beginPos to the next slash. It names both the outer zip,
                // {ModelResDir}/{UserId}/{md5}.zip, and the inner entry {md5}.zip.
                int endPos = path.IndexOf("/", beginPos);
                string modelMd5 = path.Substring(beginPos, endPos - beginPos);
                string zipFilePath = Path.Combine(FileHelper.GetModelResDir(), $"{Global.UserId}/{modelMd5}.zip");
                if (!File.Exists(zipFilePath))
                {
                    LogUtil.LogInfo("live2dZipHelper  unzipFile  " + zipFilePath + " IS NULL", true);
                    return null;
                }

                using (Stream entryStream = ZipHelper.GetEntryStream(zipFilePath, modelMd5 + ".zip", $"{modelMd5}{Global.UserId}"))
                {
                    // The inner entry's MD5 must equal the md5 taken from the URL. If the entry is
                    // missing or the hash differs, the outer zip is deleted and the request gets
                    // null.
                    if (entryStream == null || MD5Helper.CalculateMD5(entryStream) != modelMd5)
                    {
                        LogUtil.LogInfo("live2dZipHelper  md5  Error", true);
                        FileHelper.Delete(zipFilePath);
                        return null;
                    }
                    // Hashing read the stream to its end, so it is rewound before the package is
                    // opened from it.
                    entryStream.Seek(0, SeekOrigin.Begin);
                    live2dZipHelper = new ZipHelper(entryStream, string.Empty, $"model/{Global.UserId}/{modelMd5}/");
                }
            }

            // The MIME type is chosen by extension: .json, .moc3 and .png are mapped, and any
            // other file gets an empty type.
            string mimeType = "";
            if (path.EndsWith(".json"))
                mimeType = "application/json";
            else if (path.EndsWith(".moc3"))
                mimeType = "application/octet-stream";
            else if (path.EndsWith(".png"))
                mimeType = "image/png";

            // The path is cut down to the file's path inside the package. In the example,
            // Substring(beginPos) gives "abc123/model.json", and dropping up to the first slash
            // gives "model.json".
            path = path.Substring(beginPos);
            path = path.Substring(path.IndexOf("/") + 1);
            return new HookWebRequestResponse
            {
                Content = live2dZipHelper.GetStream(path),
                MimeType = mimeType
            };
        }
     
        /// <summary>
        /// Message handling is subscribed before waiting for the first page load, so early page
        /// messages are not missed. Outgoing commands are registered only after the load, so
        /// nothing is posted to an unloaded page. canTouch is carried through ReviceCmdFromLive2d,
        /// which returns it unchanged.
        /// </summary>
        private async void WebViewInit( )
        {
            bool canTouch = true;
            this.CharatorWebView.SubscribeWebMessageReceive(
                async (msg) =>
                {
                    canTouch = await this.ReviceCmdFromLive2d(msg, canTouch);
                });

            await this.CharatorWebView.WaitForInitialLoadAsync();
            Web.Live2DWebCmdManager.Instance.Register((cmd) =>
            {
                PushCmdToLive2d(cmd);
            });

            if (Global.RunModel ==RunMode.Normal)
            {
                 // The click-through preventer starts only when the app is shown in Normal mode.
                 webview2ClickThroughPreventer.Start(); 
             }
         }


        /// <summary>
        /// This runs once the window handle exists, the earliest point at which its extended style
        /// can change. When the config says not focusable, WS_EX_NOACTIVATE is added so clicking
        /// the pet does not take focus from other apps.
        /// </summary>
        private void WindowSourceInitialized(object sender, EventArgs e)
        {
            var isFocusable = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFocusable;
            if (!isFocusable)
            {
                var iWindow = new WindowInteropHelper(this);
                int exStyle = HwndHostEx.GetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE);
                 HwndHostEx.SetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE, exStyle | HwndHostEx.WS_EX_NOACTIVATE); //sethwnd esfocusable
            }

            WebViewInit();
        }

        /// <summary>
        /// Typing needs an activatable window, so focusing the message box clears WS_EX_NOACTIVATE
        /// and brings the window to the foreground. MsgTbLostFocus sets the flag again.
        /// </summary>
        private void MsgTbGotFocus(object sender, RoutedEventArgs e)
        {
            var isFocusable = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFocusable;
            if (!isFocusable)
            {
                var iWindow = new WindowInteropHelper(this);

                int exStyle = HwndHostEx.GetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE);
                HwndHostEx.SetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE, exStyle & ~HwndHostEx.WS_EX_NOACTIVATE);

                HwndHostEx.SetForegroundWindow(iWindow.Handle);
            }
        }

        /// <summary>
        /// Puts WS_EX_NOACTIVATE back once the message box loses focus, when the config says not
        /// focusable.
        /// </summary>
        private void MsgTbLostFocus(object sender, RoutedEventArgs e)
        {
            var isFocusable = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().IsFocusable;
            if (!isFocusable)
            {
                var iWindow = new WindowInteropHelper(this);
                int exStyle = HwndHostEx.GetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE);
                HwndHostEx.SetWindowLong(iWindow.Handle, HwndHostEx.GWL_EXSTYLE, exStyle | HwndHostEx.WS_EX_NOACTIVATE); //sethwnd esfocusable
            }
        }

        /// <summary>
        /// Any exception from parsing or handling a page message is logged together with the raw
        /// message and not rethrown into the WebView callback.
        /// </summary>
        private async Task<bool> ReviceCmdFromLive2d(string msg, bool canTouch)
        {
            try
            {
                await ProcessComplexMessage(msg);
                return canTouch;
            }
            catch (Exception ex)
            {
                LogUtil.LogError($"JSON 解析失败 {ex}  : {msg}");
                return canTouch;
            }

        }

        /// <summary>
        /// 播放启动时的音频
        /// </summary>
        /// <param name="id"></param>
        /// <param name="level"></param>
        /// <param name="categoryType"></param>
        private static void PlayStartUpAudio(int id, int level,int categoryType)
        { 
            // Builds the voice key from the time-of-day prefix. Example: at 08:30 the key is
            // "Morning_StartUp".
            string timeOfDayGreeting = GetTimeOfDayGreeting();
            VoiceManager.RandomPlayVoice($"{timeOfDayGreeting}_StartUp", false, id, level, categoryType);
        }
        
        /// <summary>
        /// Example: at 17:59 the hour is 17, which gives "Afternoon"; at 18:00 it gives "Evening".
        /// </summary>
        static string GetTimeOfDayGreeting()
        {
            int hour = DateTime.Now.Hour;

            // 凌晨 0 点到 5 点被归类为晚安 midnight
            // 早上 6 点到 11 点被归类为早安 morning
            // 中午 12 点到 17 点被归类为日安 afternoon
            // 18 点到 23 点被归类为夜晚 evening

            if (hour >= 0 && hour < 6)
                return "Midnight";
            if (hour >= 6 && hour < 12)
                return "Morning";
            else if (hour >= 12 && hour < 18)
                return "Afternoon";
            else
                return "Evening";
        }
        /// <summary>
        /// Dispatches on the "command" field. A missing command reads as null and falls to default,
        /// which forwards the raw message to UGCWebCmdManager. Reading a missing param field as int
        /// or bool throws, and ReviceCmdFromLive2d catches and logs it.
        /// </summary>
        private async Task ProcessComplexMessage(string msg)
        {
            var jsonObject = JObject.Parse(msg);
            var command = (string)jsonObject["command"];
            switch (command)
            {
                case "touch_model_area":
                    {
                        // ReportUserActionTouchModel is async void and is not awaited, so this
                        // case finishes before the report does.
                        ReportUserActionTouchModel((string)jsonObject["param"]["area"]);

                        break;
                    }
                case "model_download":
                    {
                        ModelChecker.ApplyCharactor((int)Global.CurrentCharaterId, $"{jsonObject["param"]}");
                        break;
                    }
                case "play_audio":
                    MainWindow.PlayAuidoWhenTouchBodyMationInvoke(jsonObject);
                    break;
                case "IM_MESSAGE":
                    ChatMessageReciver.HandleVolcMsgStr($"{jsonObject["param"]}");
                    break;
                case  "IM_MESSAGE_UPDATE":
                    Global.Container?.Resolve<IEventAggregator>()?.GetEvent<ReciveUpdateImMessageEvent>()?.Publish(jsonObject);
                    break;
                case "IM_MESSAGE_SEND_RESULT":
                    ChatMessageReciver.HandeVolcMsgSendResult($"{jsonObject["param"]}");
                    break;
                case "IM_SYSTEM_MESSAGE":
                    // isHistory may be null. Only messages of type "system" are handled, and each
                    // entry in "info" is pushed separately; any other type is ignored.
                    string messageType = (string)jsonObject["param"]["type"];
                    bool? isHistory = (bool?)jsonObject["param"]["isHistory"];
                    if (messageType == "system")
                    {
                        JArray messageInfoList = (JArray)jsonObject["param"]["info"];
                        foreach (var messageInfo in messageInfoList)
                        {
                            ServerPusher.OnServerMessagePush($"{messageInfo}",isHistory);
                        }
                    }
                    break;

                case "model_back_start": //模型退场开始
                        LogUtil.Log2Volc($"模型退场开始");
                        // Plays a random exit voice for the character, intimacy level and category
                        // the page reports.
                        int Mid = (int)jsonObject["param"]["character_id"];
                        int Mlevel = (int)jsonObject["param"]["intimacy_level"];
                        int Mtype = (int)jsonObject["param"]["category"];
                        VoiceManager.RandomPlayVoice($"exit", false, Mid, Mlevel, Mtype);
                    break;

                case "model_end_load": //模型出场播报动画
                    LogUtil.Log2Volc($"模型出场播报动画");
                    // Marks the model entry as unfinished and drops any deferred "im" command, so
                    // PushCmdToLive2d holds new "im" commands until the flag is set again below.
                    IsModelOutEnd = false;
                    DelayLive2dMotionCmd = null;
                        if ((bool)jsonObject["param"]["is_done"])
                        {

                            {
                                var characterId = (int)jsonObject["param"]["character_id"];
                                var intimacyLevel= (int)jsonObject["param"]["intimacy_level"];
                                var figureId = (int)jsonObject["param"]["figure_id"];
                                VolcDataRequestManager.Instance.Post(VolcEvents.ModelShow, new JObject
                                {
                                    ["character_id"] = characterId,
                                    ["figure_id"] = figureId,
                                    ["is_dou_logged"] = !string.IsNullOrEmpty(Global.Token),
                                });
                                DataReporter.TrackEvent("ModelShow", new Dictionary<string, object>
                                {
                                    ["character_id"] = characterId,
                                    ["figure_id"] = figureId,
                                    ["is_dou_logged"] =!string.IsNullOrEmpty(Global.Token),
                                }, null);
                                // Only a logged-in user has the figure saved on the server. On
                                // success the returned data goes to ModelChecker.ChangeCharactor.
                                if (!string.IsNullOrEmpty(Global.Token))
                                {
                                    var result = await CharacterRequest.UpdateCharacterUsingFigure(characterId, figureId);
                                    if (result.ErrorCode != 0)
                                    { 
                                        {
                                            // Reuses the parsed message with only its command
                                            // renamed, so the UGC side gets the original params
                                            // under "update_character_id_failure".
                                            jsonObject["command"] = "update_character_id_failure";
                                            UGCWebCmdManager.Instance.Push(jsonObject.ToString(Formatting.None));
                                        }
                                        VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_ID_UPDATE_FAILURE);
                                    }
                                    else
                                    {

                                        ModelChecker.ChangeCharactor(result.Data);
                                    }
                                }
                                
                            }

                            {
                                // A background catalog never sets the flag, so for it, "im"
                                // commands stay deferred.
                                if (Global.CharacterCatalogtype != CharacterCatalogType.Background)
                                {
                                    IsModelOutEnd = true;
                                }

                            }

                        }

                    // The original msg string is forwarded, not the parsed object that may have
                    // been renamed above.
                    UGCWebCmdManager.Instance.Push(msg);
                    break;

                default:
                    {
                        UGCWebCmdManager.Instance.Push(msg);
                        break;
                    }
            }
        }


        /// <summary>
        /// A null command reloads the page. While IsModelOutEnd is false, commands from "im" are
        /// held in DelayLive2dMotionCmd, and only the latest is kept. Other commands become one
        /// compact JSON object with expression, motion, group index and progress. The object also
        /// carries model_info when Info is set and volc_msg when a message is attached.
        /// </summary>
        private void PushCmdToLive2d(Live2DWebCmd cmd)
        {
            if (cmd == null)
            {
                CharatorWebView?.Reload();
                return;
            }
            if (IsModelOutEnd is false && cmd.From == "im")
            {
                DelayLive2dMotionCmd = cmd;
                return;
            }

            var jsonObject = new JObject();
            jsonObject["expression"] = cmd.ExpressionCmd;
            jsonObject["motion"] = cmd.MotionCmd;
            jsonObject["motion_group_index"] = cmd.MotionGroupIndex;//动作以及组
            jsonObject["process"] = cmd.Process;//表情播放进度
            if (cmd.VolcMessage != null)
            {
                var serializerSettings = new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
                };
                jsonObject["volc_msg"] = JsonConvert.SerializeObject(cmd.VolcMessage, serializerSettings);
            }

            if (cmd.Info != null)
            {
                var info = new JObject
                {
                    ["model_json"] = cmd.Info.ModelUrl,
                    ["x"] = cmd.Info.X,
                    ["y"] = cmd.Info.Y,
                    ["scale"] = cmd.Info.Scale,



                    ["model_id"] = cmd.Info.ModelId,
                    ["catalog_id"] = cmd.Info.CatalogId,
                    ["character_id"] = cmd.Info.CharacterId,
                    ["intimacy_level"] = cmd.Info.IntimacyLevel,

                    ["category"] = cmd.Info.Category
                };
                jsonObject["model_info"] = info;
            }



            this.CharatorWebView.PostWebMessage(jsonObject.ToString(Formatting.None), true);
        }

        /// <summary>
        /// All character fields are read before the audio check, so a missing field throws even
        /// when no audio would play. A null audio name returns without playing.
        /// </summary>
        private static void PlayAuidoWhenTouchBodyMationInvoke(JObject jsonObject)
        {
            int id = (int)jsonObject["param"]["character_id"];
            int level = (int)jsonObject["param"]["intimacy_level"];
            int categoryType = (int)jsonObject["param"]["category"];
            string group = (string)jsonObject["param"]["group"];
            int index = (int)jsonObject["param"]["index"];
            string file = (string)jsonObject["param"]["audio"];
            if (file == null)
            {
                return;
            }
           
          
            PetDesktopApp.Helper.Audio.VoiceManager.RandomPlayVoice(file, false, id, level, categoryType);

      
        }

        /// <summary>
        /// 动态图
        /// </summary>
        /// <param name="gif"></param>
        /// <returns></returns>
        private async Task PlayGifCmd(MultiGIFPlayInfo[] gif)
        {

            lock (_lock) 
            {
                Image image = new Image();
                // 尝试从 ConcurrentQueue 中删除元素
                while (_giflist.TryDequeue(out image))
                {
                    // 这里是对删除的 item 进行的操作
                    var reset = ImageBehavior.GetAnimationController(image);
                    // Only dequeued images that have an animation controller are parked on their
                    // last frame, collapsed and removed from their grid here.
                    if (reset != null)
                    {
                        reset.GotoFrame(reset.FrameCount - 1);
                        image.Visibility = Visibility.Collapsed;
                        reset.Pause();
                        reset = null;
                        var parentgrid = VisualTreeHelper.GetParent(image) as Grid;
                        if (parentgrid != null)
                        {
                            parentgrid.Children.Remove(image);
                        }
                    }
                }
            }



            foreach (var item in gif)
            {
                var gifCnf = await GifPlayHelper.GetGIFSources(item.GIFName, GifPlayHelper.ImgType.gif);

                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // An empty source path skips building the image, but the loop that shows the
                    // queued images below still runs.
                    if (!string.IsNullOrEmpty(gifCnf.ToString()))
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri(gifCnf ?? "", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        LogUtil.LogInfo("UseProp Succeed Resource:" + Path.GetFileNameWithoutExtension(gifCnf).ToString(), true);
                        Image testImage = new Image()
                        { Visibility = Visibility.Collapsed};
                        RenderOptions.SetBitmapScalingMode(testImage, BitmapScalingMode.HighQuality);
                        ImageBehavior.SetAnimatedSource(testImage, bitmapImage);
                        // The repeat rules: Time > 0 plays for that many seconds, Time == −1 plays
                        // forever, and Number > 0 overrides either with a count. When both are
                        // null it plays once. Example: Time 5 with Number 2 plays twice. Time 0
                        // with Number null sets no repeat behavior.
                        if (item.Time != null && item.Time > 0)
                        {
                            ImageBehavior.SetRepeatBehavior(testImage, new System.Windows.Media.Animation.RepeatBehavior(TimeSpan.FromSeconds(Convert.ToDouble(item.Time))));
                        }
                        else if (item.Time == -1)
                        {
                            ImageBehavior.SetRepeatBehavior(testImage, System.Windows.Media.Animation.RepeatBehavior.Forever);//一直
                        }

                        if (item.Number != null && item.Number > 0)
                        {
                            ImageBehavior.SetRepeatBehavior(testImage, new System.Windows.Media.Animation.RepeatBehavior((double)item.Number));
                            
                        }
                        if (item.Number == null && item.Time == null)
                        {
                            ImageBehavior.SetRepeatBehavior(testImage, new System.Windows.Media.Animation.RepeatBehavior((double)1));
                        }

                        //这里设置默认大小为小
                        if (item.GIFStyle == 0) { item.GIFStyle = 1; }
                        // Defaults: style 0 becomes 1, and position 0 becomes 2. Position 1 goes
                        // to ShowGIFShoreTop; every other position goes to ShowGIFShore.
                        if (item.GIFPosition == 0) { item.GIFPosition = 2;};
                        // A style outside the map throws KeyNotFoundException here. FindResource
                        // throws if the style key has no matching resource.
                        testImage.Style= FindResource(ImageStyleDictionary[item.GIFStyle]) as Style;

                        // Completion of any one GIF runs GifPlayCompleted, which removes every
                        // queued GIF. Example: with a 1 s GIF and a looping GIF queued together,
                        // both disappear at 1 s.
                        ImageBehavior.AddAnimationCompletedHandler(testImage, GifPlayCompleted);
                        _giflist.Enqueue(testImage);
                        lock (_lock)
                        {
                            try
                            {
                                if (item.GIFPosition == 1)
                                    this.ShowGIFShoreTop.Children.Add(testImage);
                                else
                                    this.ShowGIFShore.Children.Add(testImage);
                            }
                            catch (Exception ex)
                            {
                                VolcDataRequestManager.Instance.Post(VolcEvents.GIF_DISPLAY_ERROR, new JObject
                                {
                                    ["status"] = "Add To Share Grid error",
                                    ["errormsg"] = ex.ToString(),
                                });
                            }
                        }


                    }
                    // 这里是播放，要确保播放在添加到Grid之后，否则GIF无法播放动作
                    foreach (var gifImage in _giflist)
                    {
                        try
                        {
                            gifImage.Visibility = Visibility.Visible;
                            gifImage.Loaded += (s, e) =>
            {
                var reset = ImageBehavior.GetAnimationController(gifImage);
                reset?.GotoFrame(0);                                                       //先强制跳到帧头以解决循环时的偶发性bug
                if (reset == null) return;
                reset.Play();
            };
                        }
                        catch (Exception ex)
                        {
                            VolcDataRequestManager.Instance.Post(VolcEvents.GIF_DISPLAY_ERROR, new JObject
                            {
                                ["status"] = "GIF DisPlay error",
                                ["errormsg"] = ex.ToString(),
                            });
                        }

                    }
                }));
            }
        }
        /// <summary>
        /// ImageBehavior raises this when an image's animation completes. It drains the whole queue
        /// under _lock, collapsing each image and detaching it from its grid whether or not a
        /// controller exists, and posts any exception as a GIF display error.
        /// </summary>
        private async void GifPlayCompleted(object sender, RoutedEventArgs e)
        {
            lock (_lock)
            {
                try
                {
                    Image image = new Image();
                    // 尝试从 ConcurrentQueue 中删除元素
                    while (_giflist.TryDequeue(out image))
                    {
                        var reset = ImageBehavior.GetAnimationController(image);
                        if (reset != null)
                        {
                            reset.GotoFrame(reset.FrameCount - 1);
                            image.Visibility = Visibility.Collapsed;
                            reset.Pause();
                            reset = null;
                            var parentgrid = VisualTreeHelper.GetParent(image) as Grid;
                            if (parentgrid != null)
                            {
                                parentgrid.Children.Remove(image);
                            }
                        }
                        else
                        {
                            image.Visibility = Visibility.Collapsed;
                            var parentgrid = VisualTreeHelper.GetParent(image) as Grid;
                            if (parentgrid != null)
                            {
                                parentgrid.Children.Remove(image);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.GIF_DISPLAY_ERROR, new JObject
                    {
                        ["status"] = "GIF End error ",
                        ["errormsg"] = ex.ToString(),
                    });
                }
            }
        }

        /// <summary>
        /// Starts false, so "im" commands that arrive before the first finished model entry are
        /// deferred too. model_end_load sets it back to false and sets it to true once is_done is
        /// handled for a non-background catalog.
        /// </summary>
        public bool IsModelOutEnd=false;
        /// <summary>
        /// The latest "im" command held while the model entry is unfinished. A later "im" command
        /// replaces it, and each model_end_load clears it.
        /// </summary>
        public Live2DWebCmd DelayLive2dMotionCmd;

       
    }
}
