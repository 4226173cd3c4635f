/*
 * A dialog that shows a cold-start activity's detail from the given info: a background image,
 * title and content colours, and the content text. If applying any of these throws, the failure is
 * posted as an event and logged, and the window closes itself once it has loaded. Every close,
 * including that one, posts the detail-close event.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels;
using PetDesktopApp.ViewModels.Activity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// ActivityDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityDetailWindow : DialogWindow
    {
        public ActivityDetailWindow(ColdStartViewModel.OpenActivityDetailInfo info)
        {
            InitializeComponent();
            // This is subscribed before the try block, so the close event is also posted when
            // loading fails.
            Closed += ActivityDetailWindow_Closed;
            try
            {
                ActivityDetailBack.Source = new BitmapImage(new Uri(info.ActivityDetailBackgroundSource, UriKind.RelativeOrAbsolute));
                // ConvertFromString returns an object. A result that is not a Color falls back to
                // White, while a string that cannot be parsed throws and goes to the catch block.
                ActivityDetailTitle.Foreground = new SolidColorBrush(ColorConverter.ConvertFromString(info.ActivityDetailTitleForeground) as Color? ?? Colors.White);
                ActivityDetailContent.Foreground = new SolidColorBrush(ColorConverter.ConvertFromString(info.ActivityDetailContentForeground) as Color? ?? Colors.White);
                ActivityDetailContent.Text = info.ActivityDetailContent;
            }
            catch (Exception e)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.COLDSTART_DETAIL_LOAD_FAILURE, new JObject()
                {
                    ["info"] = info.ToString(),
                    ["error"] = e.ToString(),
                });
                LogUtil.LogError("加载活动详情出错：" + e.Message);
                // Closing waits for Loaded, so the caller can still show the window as usual, and
                // it then closes at once.
                Loaded += (s, args) => Close();
            }

        }

        private void ActivityDetailWindow_Closed(object? sender, EventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.COLDSTART_ACTIVITYDETAIL_CLOSE);
        }
    }
}
