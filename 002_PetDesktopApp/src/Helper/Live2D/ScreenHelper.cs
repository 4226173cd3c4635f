/*
 * Tracks the horizontal extent of all monitors and docks the pet window against the left or right
 * edge. CalculateMutilScreenLeftAndRight stores the leftmost and rightmost working-area edges,
 * converted to WPF units, in the main window's ScreenLeftP and ScreenRightP. ShowWindowOnLastPos
 * and the clamp helpers read these to restore a saved position or snap to an edge. Snapping pushes
 * the chosen side to PetLocationStatusManager, and OnScreenChanged re-applies that side. An
 * instance instead listens for display setting changes and passes freshly computed extents, in
 * device pixels, to one registered callback until Release.
 */
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Views;
using PetClient.Helper;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows;
using Microsoft.Win32;

namespace PetDesktopApp.Helper.Live2D
{
    public class ScreenHelper
    {
        /// <summary>
        /// Holds one callback; AddListener replaces any earlier one.
        /// </summary>
        private Action<double, double> _ScreenChanged;
        public ScreenHelper()
        {

        }
        /// <summary>
        /// Each call subscribes to the system event again, so calling it twice delivers each change
        /// twice to the latest callback.
        /// </summary>
        public void AddListener(Action<double, double> action)
        {
            _ScreenChanged = action;
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
        }

        /// <summary>
        /// 只有显示到屏幕属性修改的时候才会触发
        /// </summary>
        public static void CalculateMutilScreenLeftAndRight()
        {
            // Does nothing unless the main window is a MainWindow, because the results are stored
            // on it.
            if (System.Windows.Application.Current.MainWindow is not MainWindow mainWnd)
            {
                return;
            }
            Screen[] sc;
            sc = Screen.AllScreens;

            // Both extents start at 0, so minLeft never rises above 0 and MaxRight never falls
            // below 0.
            double minLeft = 0;
            double MaxRight = 0;

            if (sc.Length >= 1)
            {
                Screen primaryScreen = Screen.PrimaryScreen;
                // Screens whose working area starts left of the primary's lower minLeft; all
                // others, the primary included, raise MaxRight. For example, a primary at 0–1920
                // and a second screen at -1280–0 give -1280 and 1920.
                foreach (Screen item in sc)
                {
                    //输出所有者物理屏幕工作区域的信息
                    if (item.WorkingArea.Left < primaryScreen.WorkingArea.Left)
                    {
                        Trace.WriteLine("当前屏幕在主屏左边。");
                        minLeft = item.WorkingArea.Left < minLeft ? item.WorkingArea.Left : minLeft;
                    }
                    else
                    {
                        MaxRight = item.WorkingArea.Right > MaxRight ? item.WorkingArea.Right : MaxRight;
                        Trace.WriteLine("当前屏幕在主屏右边。");
                    }
                }
                LogUtil.LogInfo($"work area left: {minLeft} right : {MaxRight}", true);
            }
            var source = PresentationSource.FromVisual(mainWnd);

            // M11 is device pixels per WPF unit horizontally, so at 150% scaling -1280 and 1920
            // become about -853.3 and 1280.
            var matrix = source.CompositionTarget.TransformToDevice;
            var dpiWidthFactor = matrix.M11;
            var dpiHeightFactor = matrix.M22;
            mainWnd.ScreenLeftP = minLeft / dpiWidthFactor;
            mainWnd.ScreenRightP = MaxRight / dpiWidthFactor;
        }

        /// <summary>
        /// Uses the same extent calculation as CalculateMutilScreenLeftAndRight, but the values
        /// stay in device pixels and go to the registered callback instead of the main window.
        /// </summary>
        void GenerateMutilScreenLeftAndRight()
        {
            Screen[] sc;
            sc = System.Windows.Forms.Screen.AllScreens;

            double minLeft = 0;
            double MaxRight = 0;

            if (sc.Length >= 1)
            {
                Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
                foreach (Screen item in sc)
                {
                    //输出所有者物理屏幕工作区域的信息
                    if (item.WorkingArea.Left < primaryScreen.WorkingArea.Left)
                    {
                        Trace.WriteLine("当前屏幕在主屏左边。");
                        minLeft = item.WorkingArea.Left < minLeft ? item.WorkingArea.Left : minLeft;
                    }
                    else
                    {
                        MaxRight = item.WorkingArea.Right > MaxRight ? item.WorkingArea.Right : MaxRight;
                        Trace.WriteLine("当前屏幕在主屏右边。");
                    }
                }
                LogUtil.LogInfo($"work area left: {minLeft} right : {MaxRight}", true);
            }
            _ScreenChanged?.Invoke(minLeft, MaxRight);
        }
        public void Release()
        {
            // Removal works with a new delegate because delegates to the same method on the same
            // instance compare equal; each call removes one subscription.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
        }
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            GenerateMutilScreenLeftAndRight();

        }

        /// <summary>
        /// Re-snaps the window to the side recorded in PetLocationStatusManager, keeping its
        /// current Top. A window docked to neither side is left where it is.
        /// </summary>
        public static void OnScreenChanged()
        {
            if (System.Windows.Application.Current.MainWindow is not MainWindow mainWnd)
            {
                return;
            }
            if (PetLocationStatusManager.Instance.Statue == PetLocationStatus.LEFT)
            {
                ClambLeft(mainWnd, mainWnd.Top);
            }
            else if (PetLocationStatusManager.Instance.Statue == PetLocationStatus.RIGHT)
            {
                ClambRight(mainWnd, mainWnd.Top);
            }
        }



        /// <summary>
        /// Restores the window from the "WindowPosition" setting, stored as "left,top". Without a
        /// valid saved value, the window sits flush with the primary screen's right edge and 50
        /// units above its bottom. ScreenLeftP and ScreenRightP must already be set, since the edge
        /// tests use them.
        /// </summary>
        public static void ShowWindowOnLastPos()
        {
            if (System.Windows.Application.Current.MainWindow is not MainWindow mainWnd)
            {
                return;
            }
            var savedPos = ConfigManager.Read("WindowPosition");
            LogUtil.LogInfo(savedPos ?? "", true);

            var screenTop = SystemParameters.PrimaryScreenHeight - mainWnd.ActualHeight - 50;
            var screenLeft = SystemParameters.PrimaryScreenWidth - mainWnd.ActualWidth;
            double top = screenTop;
            if (!string.IsNullOrEmpty(savedPos))
            {
                var coordinates = savedPos.Split(',');
                if (coordinates.Length == 2 &&
                    double.TryParse(coordinates[0], out var screenLeftValue) &&
                    double.TryParse(coordinates[1], out var screenTopValue))
                {
                    // Left is used as saved, while top is clamped: a negative value becomes 50,
                    // and anything lower than the default top is raised to it.
                    screenLeft = screenLeftValue;
                    //实际发售产生上下错乱的问题
                    //因为窗口会自动伸缩导致顶部定义的区域不准确
                    if (screenTopValue < 0)
                    {
                        screenTopValue = 50;
                    }
                    if (screenTopValue > screenTop)
                    {
                        screenTopValue = screenTop;
                    }
                    top = screenTopValue;
                }
            }
            // A saved docking side wins over the saved left coordinate, and only the top is
            // reused.
            var location = ConfigManager.Read("PetLocation");
            if (location != null)
            {
                if (location == PetLocationStatus.LEFT.ToString())
                {
                    ClambLeft(mainWnd, top);
                    return;
                }
                else if (location == PetLocationStatus.RIGHT.ToString())
                {
                    ClambRight(mainWnd, top);
                    return;
                }
            }
            // Without a saved side, a left position past either snap point docks the window. For
            // example, with ScreenRightP at 1280, a saved left of 1200 exceeds 1130 and snaps
            // right.
            if (screenLeft < mainWnd.ScreenLeftP - mainWnd.ActualWidth + 155)
            {
                ClambLeft(mainWnd, top);
            }
            else if (screenLeft > mainWnd.ScreenRightP - 150)
            {
                ClambRight(mainWnd, top);
            }
            else
            {
                mainWnd.Left = screenLeft;
                mainWnd.Top = top;
            }

            // Not reached when a saved side has already docked the window.
            LogUtil.LogInfo($" mainWnd.Left is :{mainWnd.Left}  mainWnd.Top is : {mainWnd.Top}", true);
        }

        /// <summary>
        /// Docks right so the window starts 150 units before ScreenRightP, and records RIGHT.
        /// </summary>
        private static void ClambRight(MainWindow mainWnd, double TOP)
        {
            mainWnd.Left = mainWnd.ScreenRightP - 150;
            mainWnd.Top = TOP;
            PetLocationStatusManager.Instance.Push(PetLocationStatus.RIGHT);
        }

        /// <summary>
        /// Docks left so the window's rightmost 155 units stay visible (width 400 and ScreenLeftP 0
        /// give Left = -245), and records LEFT.
        /// </summary>
        private static void ClambLeft(MainWindow mainWnd, double TOP)
        {
            mainWnd.Left = mainWnd.ScreenLeftP - mainWnd.ActualWidth + 155;
            mainWnd.Top = TOP;
            PetLocationStatusManager.Instance.Push(PetLocationStatus.LEFT);
        }
    }
}
