/*
 * Calls back into the app when Windows suspends or resumes. Regist stores the two actions and, on
 * Windows 7, subscribes to SystemEvents.PowerModeChanged. On other versions it registers a native
 * callback through PowerRegisterSuspendResumeNotification in Powrprof.dll. Both paths end in
 * OnSuspendWork or OnResumeWork, and every other power event is only logged or ignored.
 */
using System;
using System.Runtime.InteropServices;
using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Helper.PowerNotification
{
    public class PoweSuspendResumeNotification
    {
        // Structure for power notification parameters
        [StructLayout(LayoutKind.Sequential)]
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            /// <summary>
            /// Marshals the delegate as a native function pointer that Windows calls on each power
            /// event.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DeviceNotifyCallbackRoutine Callback;
            /// <summary>
            /// Passed back as the callback's first argument; here it is IntPtr.Zero and is not
            /// read.
            /// </summary>
            public IntPtr Context;
        }

        // Callback routine delegate
        public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        /// <summary>
        /// 处理待机和休眠事件
        /// </summary>
        private static Action OnSuspendWork;
        /// <summary>
        /// 处理唤醒事件
        /// </summary>
        private static Action OnResumeWork;

        // Import the PowerRegisterSuspendResumeNotification function
        [DllImport("Powrprof.dll", SetLastError = true, EntryPoint = "PowerRegisterSuspendResumeNotification")]
        private static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS receipient, ref IntPtr registrationHandle);


        private static IntPtr registrationHandle;
        /// <summary>
        /// Kept in a static field so the delegate behind the native function pointer stays
        /// reachable and is not garbage-collected while Windows may still call it.
        /// </summary>
        private static DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient;

        // Windows message constants
        private const int WM_POWERBROADCAST = 0x0218; // 536 - Power management event
        private const int PBT_APMPOWERSTATUSCHANGE = 0x000A; // 10 - Power status change
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;   // 18 - System resuming (automatic)
        private const int PBT_APMRESUMESUSPEND = 0x0007;     // 7 - System resuming (user-initiated)
        private const int PBT_APMSUSPEND = 0x0004;           // 4 - Standby
        private const int PBT_POWERSETTINGCHANGE = 0x8013;    // 32787 - Power setting change

        /// <summary>
        /// Calling this again replaces both actions. On Windows 7 it also adds another
        /// PowerModeChanged subscription, so each event would run the actions once more.
        /// </summary>
        public static void Regist(Action onSuspend,Action onResume)
        {
            OnSuspendWork = onSuspend;
            OnResumeWork = onResume;
            if (CommonHelper.IsWindows7())
            {
                //Win7 电脑待机和唤醒事件订阅                
                Microsoft.Win32.SystemEvents.PowerModeChanged += OnSystemEventsPowerModeChanged;
            }
            else
            {
                //Win11 电脑待机和唤醒事件订阅
                RegistByModernStandby();
            }
        }

        /// <summary>
        /// Tells PowerRegisterSuspendResumeNotification that recipient holds a callback rather than
        /// a window handle.
        /// </summary>
        private const int DEVICE_NOTIFY_CALLBACK = 2;

        private static void RegistByModernStandby()
        {
            recipient.Callback = DeviceNotifyCallback;
            recipient.Context = IntPtr.Zero;
            // A nonzero return is a failure code. The logged value comes from GetLastWin32Error,
            // and on this path the actions then never run.
            if (PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref recipient, ref registrationHandle) != 0)
            {
                string strErrror = "Error registering for power notifications: " + Marshal.GetLastWin32Error();
                LogUtil.LogError(new Exception(strErrror), "Error registering for power notifications");
            }
            else
            {
                LogUtil.LogInfo("Successfully Registered for power notifications!");
            }
        }

        // Win11 Callback function implementation
        private static int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            // type carries the PBT_ code of the event, and only PBT_APMSUSPEND and
            // PBT_APMRESUMEAUTOMATIC reach the app's actions.
            switch (type)
            {
                case WM_POWERBROADCAST:
                    LogUtil.LogInfo("电源管理事件正在运行");
                    break;

                case PBT_APMPOWERSTATUSCHANGE:
                    LogUtil.LogInfo("电源状态改变");
                    break;

                case PBT_APMRESUMEAUTOMATIC:
                    // 自动恢复，如锁屏密码输入后恢复
                    OnResumeWork?.Invoke();
                    break;

                case PBT_APMSUSPEND:
                    // 自动休眠
                    OnSuspendWork?.Invoke();
                    break;

                case PBT_POWERSETTINGCHANGE:
                    LogUtil.LogInfo("电源设置更改事件");
                    break;
                // Left empty, so resume work runs only from the PBT_APMRESUMEAUTOMATIC case, and a
                // wake reported under both codes does not run it twice.
                case PBT_APMRESUMESUSPEND:
                    // 用户手动恢复
                    break;
                default:
                    LogUtil.LogInfo("unknown");
                    break;
            }

            return 0;
        }

        // Win7 Event handler for system power events
        private static void OnSystemEventsPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Other modes, such as StatusChange, match no case and do nothing.
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                // The app has resumed from sleep mode
                    OnResumeWork?.Invoke();
                    System.Diagnostics. Trace.WriteLine("从睡眠模式恢复");
                    break;

                case Microsoft.Win32.PowerModes.Suspend:
                // The app is about to enter sleep mode
                    OnSuspendWork?.Invoke();
                    System.Diagnostics.Trace.WriteLine("即将进入睡眠模式");
                    break;
            }
        } 
        
    }
}
