/*
 * Shows a small topmost window that the user can drag with the left mouse button, and that opens a
 * video when clicked. The constructor stores the video link and extra info, starts a 60-second
 * auto-close timer and subscribes to the game assistant switch event. On load, the window is made
 * non-activating and registered for topmost checking. SafeClose is reached from three paths: the
 * timer expiring, the switch turning off, or an outside caller. It removes the subscriptions,
 * closes the window, stops the topmost check and cancels the timer.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Control.Overlay;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using static PetDesktopApp.Helper.Chat.VolcMessageResponse;
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using static PetDesktopApp.Helper.WindowTopMostHelper;

namespace PetDesktopApp.Views.GameAssistant
{
    /// <summary>
    /// CursorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CursorWindow : DialogWindow
    {
        /// <summary>
        /// Html5Video 额外信息
        /// </summary>
        private VolcMessage.HtmlVideoExtraInfo _extra;
        /// <summary>
        /// 自动关闭取消令牌
        /// </summary>
        private CancellationTokenSource _autoCloseCts = null;
        /// <summary>
        /// 视频链接，点击后播放该链接的视频
        /// </summary>
        private string _videoUrl;

        /// <summary>
        /// Ensure thread safety
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Set to true only inside SafeClose, so callers can tell whether this window has already
        /// been torn down.
        /// </summary>
        public bool IsClosed { get; private set; }

        public CursorWindow(VolcMessage.HtmlVideoExtraInfo extra, string videoUrl)
        {
            InitializeComponent();
            _extra = extra;
            _videoUrl = videoUrl;
            // The 60 seconds count from construction, not from showing. The continuation is
            // scheduled on the current synchronization context, so the constructor must run on the
            // UI thread.
            StartDelayAutoClose();
            Loaded += OnCursorWindowLoaded;

            // Runs on the UI thread because the handler closes the window; SafeClose removes this
            // subscription.
            Global.Container.Resolve<IEventAggregator>().GetEvent<GameAssistantSwitchChangeEvent>().Subscribe(OnGameAssistantSwitchChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// 安全的关闭游戏指示窗口
        /// </summary>
        public void SafeClose()
        {
            Loaded -= OnCursorWindowLoaded;
            Global.Container.Resolve<IEventAggregator>().GetEvent<GameAssistantSwitchChangeEvent>().Unsubscribe(OnGameAssistantSwitchChanged);
            Close();
            IsClosed = true;
            // Builds a handle helper for this window so the topmost check started in
            // OnCursorWindowLoaded can be stopped.
            WindowInteropHelper h = new WindowInteropHelper(this);
            StopTopMostCheck(h.Handle);
            // Cancelling the timer stops a pending continuation from calling SafeClose a second
            // time.
            CancelDelayAutoClose();
        }

        /// <summary>
        /// 游戏小助手开关状态变化事件
        /// </summary>
        /// <param name="isGameAssistantOpen"></param>
        private void OnGameAssistantSwitchChanged(bool isGameAssistantOpen)
        {
            //如果游戏小助手开关关闭了，就关闭指示窗口
            if (!isGameAssistantOpen)
            {
                SafeClose();
            }
        }

        /// <summary>
        /// 游戏指示窗口加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCursorWindowLoaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);

            // ORs WS_EX_NOACTIVATE into the existing extended style, keeping other flags, so
            // clicking the window does not make it the foreground window.
            HwndHostEx.SetWindowLong(windowInteropHelper.Handle, HwndHostEx.GWL_EXSTYLE, HwndHostEx.GetWindowLong(windowInteropHelper.Handle, HwndHostEx.GWL_EXSTYLE) | HwndHostEx.WS_EX_NOACTIVATE);
            // Sender is this window, so this is the same handle as above.
            WindowInteropHelper w = new WindowInteropHelper(sender as Window);
            StartTopMostCheck(w.Handle);
        }

        private void OnWindowMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Passes the stored link and extra info, tagged with the Windows trigger type, along
            // with this window.
            VideoPlayer.Show(GameAssistantTriggerType.Windows, _videoUrl, _extra, this);
        }

        private void OnWindowMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is only called while the
            // button is pressed.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 开始延时自动关闭
        /// </summary>
        private void StartDelayAutoClose()
        {
            // The lock keeps StartDelayAutoClose and CancelDelayAutoClose from swapping the token
            // source at the same time.
            lock (_lock)
            {
                // Any earlier timer is cancelled and disposed before it is replaced, so only one
                // pending auto-close exists.
                _autoCloseCts?.Cancel();
                _autoCloseCts?.Dispose();

                _autoCloseCts = new CancellationTokenSource();
                CancellationToken token = _autoCloseCts.Token;
                // Passing the token and OnlyOnRanToCompletion means a cancelled delay skips the
                // continuation entirely.
                Task.Delay(TimeSpan.FromSeconds(60.0), token).ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        return;
                    }
                    SafeClose();
                }, token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }            
        }

        /// <summary>
        /// 取消延时自动关闭
        /// </summary>
        private void CancelDelayAutoClose()
        {
            lock (_lock)
            {
                _autoCloseCts?.Cancel();
                _autoCloseCts?.Dispose();
                _autoCloseCts = null;
            }
        }
    }
}
