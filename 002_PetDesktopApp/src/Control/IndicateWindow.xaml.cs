/*
 * Shows a modal progress window with a message while an async work item runs on the thread pool.
 * When the work succeeds the window closes; when it fails, the window shows the error and a
 * confirm button.
 */
using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Control;

/// <summary>
///     IndicateWindow.xaml 的交互逻辑
/// </summary>
public partial class IndicateWindow : FluentWindow
{
    public IndicateWindow()
    {
        InitializeComponent();
    }

    public static bool? ShowWindow(string msg, Func<Task> work)
    {
        var wnd = new IndicateWindow();
        wnd.txtMsg.Text = msg;
        Task.Run(async () =>
        {
            try
            {
                await work();
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "");
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    wnd.txtMsg.Text = e.Message;
                    wnd.progressPb.Visibility = Visibility.Collapsed;
                    wnd.btnPanel.Visibility = Visibility.Visible;
                });
                return;
            }


            // 等待能显示出Window 后 
            for (var i = 0; !Application.Current.Dispatcher.Invoke(() => wnd.IsVisible) && i < 15; i++) 
                await Task.Delay(TimeSpan.FromSeconds(1));
            // The work may finish before ShowDialog has shown the window, so the loop above polls
            // visibility once a second, up to 15 times. If the window is still not visible after
            // that, nothing is closed.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (wnd.IsVisible)
                    wnd.Close();
            });
        });
        return wnd.ShowDialog();
    }

    private void btnConfirm_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
