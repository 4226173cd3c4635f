/*
 * Tracks whether a named process is running: a one-time WMI query sets the initial state, then WMI
 * process start and stop trace events filtered by that name update it. A single running flag is
 * shared by both event handlers, so ApplicationStarted and ApplicationExited fire only when that
 * flag changes, not for every matching start or stop. StartWatching must run before any event can
 * arrive. StopWatching stops, unhooks and disposes both watchers.
 */
using System;
using System.Management;

namespace PetDesktopApp.Helper
{
    public class ApplicationWatcher
    {
        private bool _isApplicationRunning;
        private string _applicationName;
        private ManagementEventWatcher _startWatcher;
        private ManagementEventWatcher _stopWatcher;

        // 定义委托变量
        private Action<string> _applicationStarted;
        private Action<string> _applicationExited;

        // 事件
        public event Action<string> ApplicationStarted
        {
            add { _applicationStarted += value; }
            remove { _applicationStarted -= value; }
        }

        public event Action<string> ApplicationExited
        {
            add { _applicationExited += value; }
            remove { _applicationExited -= value; }
        }

        public async void StartWatching(string applicationName)
        {
            if (!string.IsNullOrEmpty(applicationName))
            {
                _applicationName = applicationName;
                // Escapes backslashes and double quotes so the name can sit inside a quoted WQL
                // literal; for example, a"b becomes a\"b.
                string escapedName = applicationName.Replace(@"\", @"\\").Replace("\"", "\\\"");

                using (var searcher = new ManagementObjectSearcher(@"SELECT ProcessId FROM Win32_Process WHERE Name = """ + escapedName + @""""))
                using (var results = searcher.Get())
                {
                    // Any matching process counts as running, so a later start event for an
                    // already running application raises nothing.
                    _isApplicationRunning = results.Count > 0;
                }

                // ManagementEventWatcher raises EventArrived on a background thread, so listeners
                // that touch UI must marshal to the dispatcher.
                _startWatcher = new ManagementEventWatcher(@"SELECT * FROM Win32_ProcessStartTrace WHERE ProcessName = """ + escapedName + @"""");
                _startWatcher.EventArrived += StartWatcher_EventArrived;
                _startWatcher.Start();

                _stopWatcher = new ManagementEventWatcher(@"SELECT * FROM Win32_ProcessStopTrace WHERE ProcessName = """ + escapedName + @"""");
                _stopWatcher.EventArrived += StopWatcher_EventArrived;
                _stopWatcher.Start();
                
            }
        }



        private void StartWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The flag is a boolean, not an instance count, so starting a second matching process
            // while one runs raises no event.
            if (!_isApplicationRunning)
            {
                _isApplicationRunning = true;
                _applicationStarted?.Invoke(_applicationName);
            }
        }

        private void StopWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            if (_isApplicationRunning)
            {
                _isApplicationRunning = false;
                _applicationExited?.Invoke(_applicationName);
            }
        }

        public void StopWatching()
        {
            // These null checks let StopWatching run when StartWatching was never called or was
            // given an empty name.
            if (_startWatcher != null)
            {
                _startWatcher.Stop();
                _startWatcher.EventArrived -= StartWatcher_EventArrived;
                _startWatcher.Dispose();
            }

            if (_stopWatcher != null)
            {
                _stopWatcher.Stop();
                _stopWatcher.EventArrived -= StopWatcher_EventArrived;
                _stopWatcher.Dispose();
            }
        }
    }
}
