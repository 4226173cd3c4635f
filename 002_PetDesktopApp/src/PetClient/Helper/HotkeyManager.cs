using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace PetClient.Helper
{
    /// <summary>
    /// 全局热键: user32 RegisterHotKey，WM_HOTKEY 经窗口的 HwndSource 钩子回调
    /// </summary>
    public class HotkeyManager
    {
        public delegate void HotKeyCallBackHanlder();

        private const int WM_HOTKEY = 0x0312;

        private static readonly Dictionary<int, HotKeyCallBackHanlder> callbacks = new Dictionary<int, HotKeyCallBackHanlder>();

        private static readonly HashSet<IntPtr> hookedWindows = new HashSet<IntPtr>();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private static int GetId(ModifierKeys modifiers, Key key)
        {
            return ((int)modifiers << 8) | KeyInterop.VirtualKeyFromKey(key);
        }

        /// <summary>
        /// 注册热键；空热键视为成功，已由本程序注册的热键只替换回调
        /// </summary>
        public static bool Regist(Window window, ModifierKeys modifiers, Key key, HotKeyCallBackHanlder callBack)
        {
            if (modifiers == ModifierKeys.None && key == Key.None)
            {
                return true;
            }
            int id = GetId(modifiers, key);
            if (!callbacks.ContainsKey(id))
            {
                IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
                if (!RegisterHotKey(hwnd, id, (uint)modifiers, (uint)KeyInterop.VirtualKeyFromKey(key)))
                {
                    return false;
                }
                if (hookedWindows.Add(hwnd))
                {
                    HwndSource.FromHwnd(hwnd).AddHook(WndProc);
                }
            }
            callbacks[id] = callBack;
            return true;
        }

        public static void UnRegist(Window window, ModifierKeys modifiers, Key key)
        {
            int id = GetId(modifiers, key);
            if (callbacks.Remove(id))
            {
                UnregisterHotKey(new WindowInteropHelper(window).Handle, id);
            }
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && callbacks.TryGetValue(wParam.ToInt32(), out var callBack))
            {
                callBack?.Invoke();
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
