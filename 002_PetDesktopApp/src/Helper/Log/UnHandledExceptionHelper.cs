/*
 * Routes unhandled exceptions from other threads, from unobserved tasks and from the WPF UI
 * dispatcher into LogUtil.LogError. Catch must be called once at startup with the App, because
 * each call adds the handlers again.
 */
namespace PetDesktopApp.Helper.Log
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using PetDesktopApp;
    class UnHandledExceptionHelper
    {
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //其他线程未捕获异常
            var ex = e.ExceptionObject as Exception;
            // If ExceptionObject is not an Exception, ex is null, and only the log entry is
            // written, not the crash reports.
            LogUtil.LogError(0, ex, "其他线程 未捕获的异常");
        }


        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            //Task线程未捕获异常
            LogUtil.LogError(0, e.Exception, "Task 未捕获的异常");
            // Marking the exception as observed stops the runtime from escalating it as an
            // unobserved task exception.
            e.SetObserved();
        }

        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            //UI线程未捕获异常
            LogUtil.LogError(0, e.Exception, "UI线程 未捕获的异常");
            // Setting Handled keeps the dispatcher running instead of letting the exception end
            // the app.
            e.Handled = true;
        }

        internal static void Catch(App app)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            app.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }
    }
}
