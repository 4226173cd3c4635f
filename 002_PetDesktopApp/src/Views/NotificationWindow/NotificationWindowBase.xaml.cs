/*
 * Base window for bottom-right notification cards that makes the window non-activating, slides it
 * in from the right edge of the work area, and slides it out to close. Derived cards override
 * OnLoaded to fill their content and call base.OnLoaded afterwards, so positioning uses their
 * final size. An auto-close timer pauses while the mouse is over the card and restarts with the
 * full delay when the mouse leaves. AnimationClose is the shared close path for the timer, mouse
 * clicks and the close button, and a flag makes it run once.
 */
using PetDesktopApp.Control.Overlay;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace PetDesktopApp.Views.NotificationWindow
{
    /// <summary>
    /// 通知窗体基类
    /// </summary>
    public partial class NotificationWindowBase : Window
    {
        /// <summary>
        /// Guards _autoCloseCts so a restart and a cancel cannot interleave on the same source.
        /// </summary>
        object _lock;
        /// <summary>
        /// 0 while open, 1 once closing has begun; AnimationClose sets it atomically.
        /// </summary>
        int _closeSign;
        /// <summary>
        /// Current auto-close timer; null after cancellation and replaced on each restart.
        /// </summary>
        CancellationTokenSource _autoCloseCts;
        /// <summary>
        /// Read each time the timer starts, so a new value only affects the next start or restart.
        /// </summary>
        protected TimeSpan AutoCloseDelay;

        public NotificationWindowBase()
        {
            _lock = new object();
            AutoCloseDelay = TimeSpan.FromSeconds(5);
            //标记窗体渲染完成事件
            this.Loaded += OnLoaded;
            //窗口会被放置到屏幕的最底部
            this.Top = SystemParameters.WorkArea.Bottom - this.ActualHeight;
            // Starting at the work-area right edge keeps the card off-screen until the slide-in
            // moves it.
            this.Left = SystemParameters.WorkArea.Right;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handle exists by Loaded, so the extended style can be changed here; adding
            // WS_EX_NOACTIVATE keeps the card from becoming the foreground window when shown or
            // clicked.
            WindowInteropHelper helper = new WindowInteropHelper(this);

            //在窗体加载完成的时候设置WS_EX_NOACTIVATE属性
            HwndHostEx.SetWindowLong(helper.Handle, HwndHostEx.GWL_EXSTYLE, HwndHostEx.GetWindowLong(helper.Handle, HwndHostEx.GWL_EXSTYLE) | HwndHostEx.WS_EX_NOACTIVATE);

            //计算从立即屏幕底部往上偏移  注：计算高度需要加上任务栏的高度
            this.Top = SystemParameters.WorkArea.Bottom - this.ActualHeight;
            //让窗体执行动画，从屏幕右侧滑入
            DoubleAnimation animation = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                From = SystemParameters.WorkArea.Right,
                To = SystemParameters.WorkArea.Right - this.ActualWidth
            };
            // For a work area whose right edge is at 1920 and a card 368 wide, Left moves from
            // 1920 to 1552 over 500 ms.
            this.BeginAnimation(LeftProperty, animation);
            // The timer starts together with the slide-in, so the delay counts from load.
            StartDelayAutoClose();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Any click on the card closes it; derived overrides add their own actions around this
            // call.
            AnimationClose();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // While the pointer stays over the card it never auto-closes.
            CancelDelayAutoClose();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving restarts the full delay rather than the time that was left.
            StartDelayAutoClose();
        }

        protected virtual void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            AnimationClose();
        }

        /// <summary>
        /// 关闭动画
        /// </summary>
        protected virtual void AnimationClose()
        {
            // Only the first caller passes; later calls from the timer, a click or the button
            // return at once.
            if (Interlocked.CompareExchange(ref _closeSign, 1, 0) == 1)
                return;

            // Stops a pending timer so it cannot call back into a window that is already closing.
            CancelDelayAutoClose();

            // Slides out to 8 px left of the work-area edge: with the right edge at 1920 and a
            // width of 368, Left goes from 1544 to 1912.
            var closeRight = SystemParameters.WorkArea.Right - 8;
            var animation = new DoubleAnimation()
            {
                From = closeRight - ActualWidth,
                To = closeRight,
                Duration = new Duration(TimeSpan.FromMilliseconds(500))
            };
            animation.Completed += OnCloseAnimationCompleted;
            this.BeginAnimation(LeftProperty, animation);
        }

        private void OnCloseAnimationCompleted(object sender, EventArgs e)
        {
            // Close raises Closed, which derived cards use for their final report.
            Close();
        }

        private void StartDelayAutoClose()
        {
            lock (_lock)
            {
                // The previous source is cancelled before disposal so its pending continuation
                // does not run.
                _autoCloseCts?.Cancel();
                _autoCloseCts?.Dispose();

                _autoCloseCts = new CancellationTokenSource();
                var cancelToken = _autoCloseCts.Token;
                // The continuation runs on the caller's synchronization context, the UI thread
                // here, so AnimationClose touches the window on its own thread; cancellation
                // during the delay skips it.
                Task.Delay(AutoCloseDelay, cancelToken).ContinueWith(t =>
                {
                    if (t.IsCanceled)
                        return;

                    AnimationClose();
                }, cancelToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void CancelDelayAutoClose()
        {
            lock (_lock)
            {
                _autoCloseCts?.Cancel();
                _autoCloseCts?.Dispose();
                // Null lets later Cancel and Dispose calls pass through the null-conditional
                // operators without effect.
                _autoCloseCts = null;
            }
        }
    }
}
