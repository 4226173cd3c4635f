/*
 * Handles application exit. It reports an AppEnd analytics event, saves the main window and pet
 * positions, and then shuts the WPF application down. When a user token is present, today's log
 * file is queued for upload, and outside background mode the shutdown is delayed so an exit motion
 * and voice can play.
 */
namespace PetDesktopApp.Helper.Login
{
    using PetClient.Helper;
    using PetDesktopApp.Domain.Business.UploadLog;
    using PetDesktopApp.Domain.Model;
    using PetDesktopApp.Helper.Audio;
    using PetDesktopApp.Helper.DataReport;
    using PetDesktopApp.Helper.Status.Behavior;
    using PetDesktopApp.Views;
    using PetDesktopApp.Web;
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Threading.Tasks;
    using System.Windows;

    public class AppController
    {
        #region 成员变量
        /// <summary>
        /// Must be set when the session starts; while it is null, stay_duration is reported as 0.
        /// For example, a start at 10:00:00 and an exit at 10:05:30 give 330 seconds.
        /// </summary>
        public static DateTime? StartTime = null;
        #endregion

        #region Api
        public static void AppExit(string from = null)
        {
            DataReporter.TrackEvent("AppEnd", new Dictionary<string, object>() { ["from_page"] = from ?? "", ["stay_duration"] = StartTime == null ? 0 : (DateTime.Now - StartTime.Value).TotalSeconds
            }, null);
            DataReporter.Flush();

            // 退出之前记录弹窗的位置
            var targetWindow = Application.Current.MainWindow as MainWindow;
            if (targetWindow != null)
            {
                // Stored as "Left,Top", for example "120,480", so whatever reads it must split on
                // the comma.
                ConfigManager.Save("WindowPosition", $"{targetWindow.Left},{targetWindow.Top}");
                ConfigManager.Save("PetLocation", $"{PetLocationStatusManager.Instance.Statue}");
            }
            // save log
            if (!string.IsNullOrEmpty(Global.Token))
            {
                // The name follows the yyyy-MM-dd pattern, the same pattern as NLog's ${shortdate}
                // in the log file name set by LogUtil.
                UploadLogWorker.ReadAndPutLogFileStream($"{DateTime.Now.ToString("yyyy-MM-dd")}.log");
                if (Global.RunModel == RunMode.Background)
                {
                    Application.Current.Shutdown();
                    return;
                }
                // The continuation runs on a thread-pool thread, so Shutdown is marshalled back to
                // the UI dispatcher. The 3.5 seconds leave time for the EXIT motion and the exit
                // voice started below.
                Task.Delay(3500).ContinueWith(t =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown();
                    });
                });
                PetBehaviorManager.Instance.CanTouch = false;
                Live2DWebCmdManager.Instance.Push(new EventBus.Live2DWebCmd() { MotionCmd = "EXIT" });
                VoiceManager.RandomPlayVoice("exit", false);
            }
            else
            {
                Application.Current.Shutdown();
            }
     
        }
        #endregion
    }
}
