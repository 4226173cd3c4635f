/*
 * Drives a popup window that shows queued site-message activities one at a time and acts on the
 * user's choice for each. The constructor takes a queue of messages and the window, wires three
 * commands and loads the first message. GetActivityProperties dequeues the next message, copies
 * its fields and the layout values parsed from its AttributeInfo JSON into bindable properties,
 * and reports the shown site id to the server and to analytics; with nothing left it closes the
 * window. The close command calls the same method, so each close moves to the next message, and
 * several failure paths in the claim methods call it too. ActivityClick branches on the activity
 * type to a purchase, a page navigation, a time-limited package claim or an activity reward claim.
 * When the window closes, any messages still queued are dropped and the logout subscription is
 * removed.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using static PetDesktopApp.Helper.WebViewInterop;
using PetDesktopApp.ViewModels.ReceiveProps;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.Views.Activity;
using PetDesktopApp.Views.Set;
using PetService.Http;
using PetService.Http.Activity;
using PetService.Http.Setting;
using Prism.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Prism.Commands;
using Prism.Ioc;
using PetDesktopApp.Control;
using PetDesktopApp.Assets.LanguageSourse;
using Application = System.Windows.Application;

namespace PetDesktopApp.ViewModels.Activity
{
    /// <summary>
    /// Bindable state for one popup window; the properties describe only the current message and
    /// are overwritten each time GetActivityProperties takes a new one from the queue.
    /// </summary>
    public class ColdStartViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// 活动开启弹窗队列
        /// </summary>
        public static ConcurrentQueue<PetService.Http.Activity.SiteMessageList> _activityqueue = new ConcurrentQueue<PetService.Http.Activity.SiteMessageList>();

        /// <summary>
        /// Site ids shown but not yet confirmed by the server. The list is static and is cleared
        /// only after a successful report, so ids from a failed report are sent again with the next
        /// shown message: A fails and leaves [A], then showing B sends [A, B], and success empties
        /// the list.
        /// </summary>
        public static List<string> ReadedSiteId = new List<string>();
        /// <summary>
        /// 站内信弹窗几个属性
        /// </summary>
        private readonly Window ColdStartwnd;
        /// <summary>
        /// Text of the detail window; unlike the three detail values below it, this one is set for
        /// every message.
        /// </summary>
        private string? _activitydetailContent;
        public string? ActivityDetailContent
        {
            get => _activitydetailContent;
            set => SetProperty(ref _activitydetailContent, value);
        }
        /// <summary>
        /// This value and the title foreground and detail background below are set only when the
        /// message's detail button flag is "1", so otherwise they keep the values of an earlier
        /// message.
        /// </summary>
        private string? _activitydetailcontentforeground;
        public string? ActivityDetailContentForeground
        {
            get => _activitydetailcontentforeground;
            set => SetProperty(ref _activitydetailcontentforeground, value);
        }
        private string? _activitydetailTitleForeground;
        public string? ActivityDetailTitleForeground
        {
            get => _activitydetailTitleForeground;
            set => SetProperty(ref _activitydetailTitleForeground, value);
        }
        private string? _activitydetailbackgroundsource;
        public string? ActivityDetailBackgroundSource
        {
            // Null is returned as an empty string, so bindings and the detail window never receive
            // null.
            get => _activitydetailbackgroundsource ?? string.Empty;
            set => SetProperty(ref _activitydetailbackgroundsource, value);
        }

        private string? _siteid;
        /// <summary>
        /// String form of the message's SiteId; it is sent as operation_id in analytics and parsed
        /// back to an integer for orders and the membership page.
        /// </summary>
        public string? SiteID
        {
            get => _siteid;
            set => SetProperty(ref _siteid, value);
        }
        private int? _activityId;
        /// <summary>
        /// Used as the package id when an activity of type "4" is claimed.
        /// </summary>
        public int? ActivityId
        {
            get => _activityId;
            set => SetProperty(ref _activityId, value);
        }
        private string? _activitytype;
        /// <summary>
        /// String form of the message's numeric type; ActivityClick compares it with "1" to "4",
        /// and any other value makes a click do nothing.
        /// </summary>
        public string? ActivityType
        {
            get => _activitytype;
            set => SetProperty(ref _activitytype, value);
        }
        private string? _activityimagesource;//1充值礼包2图片活动3限时礼包 出现情况下1顶部显示，2仅图片，3图片加限时礼包图标
        public string? ActivityImageSource
        {
            get => _activityimagesource;
            set => SetProperty(ref _activityimagesource, value);
        }
        private string? _activityclosebackground;
        /// <summary>
        /// Passed through unchanged from the parsed attributes, like the close border thickness and
        /// brush below.
        /// </summary>
        public string? ActivityCloseBackground
        {
            get => _activityclosebackground;
            set => SetProperty(ref _activityclosebackground, value);
        }
        private string? _activitycloseborderthickness;
        public string? ActivityCloseBorderThickness
        {
            get => _activitycloseborderthickness;
            set => SetProperty(ref _activitycloseborderthickness, value);
        }
        private string? _activitycloseborderbrush;
        public string? ActivityCloseBorderBrush
        {
            get => _activitycloseborderbrush;
            set => SetProperty(ref _activitycloseborderbrush, value);
        }
        private double _activityCloseWidth;
        /// <summary>
        /// Falls back to 24 when the attributes give no width; the height below falls back to 23.
        /// </summary>
        public double ActivityCloseWidth
        {
            get => _activityCloseWidth;
            set => SetProperty(ref _activityCloseWidth, value);
        }
        private double _activityCloseHeight;
        public double ActivityCloseHeight
        {
            get => _activityCloseHeight;
            set => SetProperty(ref _activityCloseHeight, value);
        }
        private double _activitycloseextendtop;
        /// <summary>
        /// This value and the right offset below feed CloseMargin, which places the close button
        /// from the top-right corner.
        /// </summary>
        public double ActivityCloseExtendTop
        {
            get => _activitycloseextendtop;
            set => SetProperty(ref _activitycloseextendtop, value);
        }
        private double _activitycloseextendright;
        public double ActivityCloseExtendRight
        {
            get => _activitycloseextendright;
            set => SetProperty(ref _activitycloseextendright, value);
        }
        /// <summary>
        /// An empty or missing value is replaced with "Transparent" when a message is loaded.
        /// </summary>
        private string? _activityButtonBorderBrush;//传过来就是十六进制
        public string? ActivityButtonBorderBrush
        {
            get => _activityButtonBorderBrush;
            set => SetProperty(ref _activityButtonBorderBrush, value);
        }
        private Thickness _activityButtonBorderThickness;
        /// <summary>
        /// Built from a single number as a uniform thickness, so a value of 2 gives 2 on every
        /// side; a missing value gives 0.
        /// </summary>
        public Thickness ActivityButtonBorderThickness
        {
            get => _activityButtonBorderThickness;
            set => SetProperty(ref _activityButtonBorderThickness, value);
        }
        private double _activitybuttonwidth;
        public double ActivityButtonWidth
        {
            get => _activitybuttonwidth;
            set => SetProperty(ref _activitybuttonwidth, value);
        }
        private double _activitybuttonheight;
        public double ActivityButtonHeight
        {
            get => _activitybuttonheight;
            set => SetProperty(ref _activitybuttonheight, value);
        }
        private double _activitybuttonextendtop;
        /// <summary>
        /// This value and the left offset below feed ActivityButtonMargin, which places the action
        /// button from the top-left corner.
        /// </summary>
        public double ActivityButttonExtendTop
        {
            get => _activitybuttonextendtop;
            set => SetProperty(ref _activitybuttonextendtop, value);
        }
        private double _activitybuttonextendleft;
        public double ActivityButtonExtendLeft
        {
            get => _activitybuttonextendleft;
            set => SetProperty(ref _activitybuttonextendleft, value);
        }
        private Thickness _closemargin;
        /// <summary>
        /// Derived from the close button offsets; it is not read from the message directly.
        /// </summary>
        public Thickness CloseMargin
        {
            get => _closemargin;
            set => SetProperty(ref _closemargin, value);
        }
        private Thickness _activitybuttonmargin;
        public Thickness ActivityButtonMargin
        {
            get => _activitybuttonmargin;
            set => SetProperty(ref _activitybuttonmargin, value);
        }
        private Visibility _activitydetailbtnvis;
        /// <summary>
        /// Visible only when the attribute flag is exactly the string "1"; any other value,
        /// including null, collapses the detail button.
        /// </summary>
        public Visibility ActivityDetailbtnVis
        {
            get => _activitydetailbtnvis;
            set => SetProperty(ref _activitydetailbtnvis, value);
        }
        public double _activitydetailbtnsize;
        public double ActivityDetailbtnsize
        {
            get => _activitydetailbtnsize;
            set => SetProperty(ref _activitydetailbtnsize, value);
        }
        private string _activitydetailbtnfillcolor = "#FFFFFF";
        /// <summary>
        /// Starts as white and keeps that value until a message with a visible detail button sets
        /// it; null reads as an empty string.
        /// </summary>
        public string ActivityDetailBtnFillcolor
        {
            get => _activitydetailbtnfillcolor ?? string.Empty;
            set => SetProperty(ref _activitydetailbtnfillcolor, value);
        }
        private Thickness _activitydetailbtnmargin;
        /// <summary>
        /// Derived from the detail button's left and top offsets, set only together with them.
        /// </summary>
        public Thickness ActivityDetailBtnMargin
        {
            get => _activitydetailbtnmargin;
            set => SetProperty(ref _activitydetailbtnmargin, value);
        }
        private double _activitydetailbtnextendleft;
        public double ActivityDetailBtnbtnextendleft
        {
            get => _activitydetailbtnextendleft;
            set => SetProperty(ref _activitydetailbtnextendleft, value);
        }
        private double _activitydetailbtnextendtop;
        public double ActivityDetailBtnExtendTop
        {
            get => _activitydetailbtnextendtop;
            set => SetProperty(ref _activitydetailbtnextendtop, value);
        }
        private string? _pay_package_id;
        /// <summary>
        /// Kept as a string; null reads as an empty string, and ActivityClick parses it with
        /// Convert.ToInt32 for orders.
        /// </summary>
        public string PayPackageId
        {
            get => _pay_package_id ?? string.Empty;
            set => SetProperty(ref _pay_package_id, value);
        }
        private ResourceUpdateInfo? _resourceupdateinfo;
        /// <summary>
        /// Target description for type "2" clicks; its ItemType selects which page opens.
        /// </summary>
        public ResourceUpdateInfo? ResourceUpdateInfo
        {
            get => _resourceupdateinfo;
            set => SetProperty(ref _resourceupdateinfo, value);
        }
        private double? _timelimitedpackageplatfrom;
        /// <summary>
        /// Null reads as 0. A value of 1 or 3 claims through GetTimeLimitedPackage, 2 goes through
        /// GetTimeLimitedPackageForAPP, and anything else claims nothing.
        /// </summary>
        public double? TimelimitedPackageplatfrom
        {
            get => _timelimitedpackageplatfrom ?? 0;
            set => SetProperty(ref _timelimitedpackageplatfrom, value);
        }
        private double? _timelimitedpackageID;
        /// <summary>
        /// Null reads as 0, which ActivityClick converts with Convert.ToInt32 before claiming.
        /// </summary>
        public double? TimelimitedPackageID
        {
            get => _timelimitedpackageID ?? 0;
            set => SetProperty(ref _timelimitedpackageID, value);
        }
        private int? _priceType;
        /// <summary>
        /// For type "1" clicks, 1 starts a real-money order and 2 or 3 a virtual currency purchase;
        /// other values start no purchase, but the click analytics are still posted.
        /// </summary>
        public int? PriceType
        {
            get => _priceType;
            set => SetProperty(ref _priceType, value);
        }
        /// <summary>
        /// The three commands are created in the constructor before the first message is loaded,
        /// each bound to a private handler.
        /// </summary>
        public ICommand ActivityClickCmd { get; set; }
        public ICommand CloseNowColdStartWindowCmd { get; set; }
        public ICommand ActivityDetailShowCmd { get; set; }
        /// <summary>
        /// The given queue becomes the shared static queue, so every instance and the Closed
        /// handler work on the same queue.
        /// </summary>
        public ColdStartViewModel(ConcurrentQueue<PetService.Http.Activity.SiteMessageList> activityqueue, Window wnd)
        {
            //活动弹窗队列传过来
            ColdStartwnd = wnd;
            // Replacing the static field means a later instance takes over the queue seen by any
            // earlier instance still open.
            _activityqueue = activityqueue;
            // Closing thus shows the next message, and the window really closes only after
            // GetActivityProperties finds the queue empty.
            CloseNowColdStartWindowCmd = new DelegateCommand(GetActivityProperties);//关闭按钮等于继续下一个活动弹窗
            ActivityClickCmd = new DelegateCommand(ActivityClick);//活动按钮点击事件
            ActivityDetailShowCmd = new DelegateCommand(ActivityDetailShow);//详情按钮点击事件
            // The first message's properties are set before the method's first await, the server
            // report, so they are in place when the constructor continues; if the queue is already
            // empty, Close runs before the Closed handler below is attached.
            GetActivityProperties();

            // Logout closes this popup; the handler runs on the UI thread because Close must be
            // called there, and Wnd_Closed removes the subscription again.
            IContainerProvider containerProvider = Global.Container;
            IEventAggregator eventAggregator = containerProvider.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<LogOutEvent>().Subscribe(CloseWnd, ThreadOption.UIThread);
            // The Closed handler runs for every way the window closes: logout, an empty queue, an
            // error or a navigation.
            wnd.Closed += Wnd_Closed;
        }
        /// <summary>
        /// The logout payload is ignored; closing the window raises Closed, which does the cleanup.
        /// </summary>
        private void CloseWnd(string infp)
        {
            ColdStartwnd?.Close();
        }
        /// <summary>
        /// Empties the shared queue item by item, so messages not yet shown are dropped and a later
        /// popup starts from whatever is queued then, and stops listening for logout.
        /// </summary>
        private async void Wnd_Closed(object sender, EventArgs e)
        {
            while (_activityqueue.TryDequeue(out _)) { }
            IContainerProvider containerProvider = Global.Container;
            IEventAggregator eventAggregator = containerProvider.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<LogOutEvent>().Unsubscribe(CloseWnd);
        }
        /// <summary>
        /// Loads the next queued message into the bindable properties and reports it as shown; it
        /// serves as both the initial load and the close command, and failed claims call it to move
        /// on.
        /// </summary>
        private async void GetActivityProperties()
        {
            try
            {
                // An empty queue closes the window; if TryDequeue finds nothing, the properties
                // and window stay as they are.
                if (_activityqueue.Count != 0)
                {
                    // This instance is replaced by the out value of TryDequeue.
                    PetService.Http.Activity.SiteMessageList activitymessage = new PetService.Http.Activity.SiteMessageList();
                    if (_activityqueue.TryDequeue(out activitymessage))
                    {
                        //将所有弹窗属性传入各个页面实体
                        PetService.Http.Activity.Activityproperties properties = System.Text.Json.JsonSerializer.Deserialize<PetService.Http.Activity.Activityproperties>(activitymessage.AttributeInfo);
                        // Numeric ids and the type are stored as strings here; the AttributeInfo
                        // JSON has just been deserialized with System.Text.Json, and if it is null
                        // or malformed the call throws and the catch block closes the window.
                        SiteID = activitymessage.SiteId.ToString();
                        ActivityType = activitymessage.ActivityType.ToString();
                        ActivityImageSource = activitymessage.OperateImg;
                        ActivityDetailContent = activitymessage.ActivityDetailContent;
                        PayPackageId = activitymessage.PackageId.ToString();
                        ResourceUpdateInfo = activitymessage.ResourceUpdateInfo;
                        // The time-limited package ids are widened to double?, and their getters
                        // read null as 0.
                        TimelimitedPackageID = (double?)activitymessage.TimeLimitedPackageID;
                        TimelimitedPackageplatfrom = (double?)activitymessage.TimeLimitedPackagePlatfrom;
                        ActivityCloseBackground = properties.ActivityCloseBackground;
                        ActivityCloseBorderThickness = properties.ActivityCloseBorderThickness;
                        ActivityCloseBorderBrush = properties.ActivityCloseBorderBrush;
                        ActivityCloseExtendTop = properties.ActivityCloseExtendTop;
                        ActivityCloseExtendRight = properties.ActivityCloseExtendRight;
                        // Defaults of 24 by 23 apply when the attributes give no close button
                        // size.
                        ActivityCloseWidth = properties.ActivityCloseWidth ?? 24;
                        ActivityCloseHeight = properties.ActivityCloseHeight ?? 23;
                        ActivityButtonBorderBrush = string.IsNullOrEmpty(properties.ActivityButtonBorderBrush) ? "Transparent" : properties.ActivityButtonBorderBrush;
                        // One number becomes a uniform border, for example 2 gives Thickness(2) on
                        // all sides.
                        ActivityButtonBorderThickness = new Thickness(properties.ActivityButtonBorderThickness ?? 0);
                        ActivityButtonWidth = properties.ActivityButtonWidth;
                        ActivityButtonHeight = properties.ActivityButtonHeight;
                        ActivityButttonExtendTop = properties.ActivityButttonExtendTop;
                        ActivityButtonExtendLeft = properties.ActivityButtonExtendLeft;
                        // Must follow the two offset assignments above because it reads the
                        // properties: top 10 and right 5 give Thickness(0, 10, 5, 0).
                        CloseMargin = new Thickness(0, ActivityCloseExtendTop, ActivityCloseExtendRight, 0);
                        // Left 20 and top 100 give Thickness(20, 100, 0, 0), placing the action
                        // button from the top-left corner.
                        ActivityButtonMargin = new Thickness(ActivityButtonExtendLeft, ActivityButttonExtendTop, 0, 0);
                        ActivityDetailbtnVis = properties.ActivityDetailbtnvis == "1" ? Visibility.Visible : Visibility.Collapsed;
                        ActivityId = activitymessage.ActivityId;
                        // The detail button's look and the detail window's colors and background
                        // are copied only when the button will be shown.
                        if (properties.ActivityDetailbtnvis == "1")
                        {
                            ActivityDetailbtnsize = properties.ActivityDetailbtnsize;
                            ActivityDetailBtnFillcolor = properties.ActivityDetailBtnFillcolor;
                            ActivityDetailBtnbtnextendleft = properties.ActivityDetailBtnbtnextendleft;
                            ActivityDetailBtnExtendTop = properties.ActivityDetailBtnExtendTop;
                            // Left 12 and top 40 give Thickness(12, 40, 0, 0).
                            ActivityDetailBtnMargin = new Thickness(ActivityDetailBtnbtnextendleft, ActivityDetailBtnExtendTop, 0, 0);
                            ActivityDetailContentForeground = properties.ActivityDetailContentForeground;
                            ActivityDetailTitleForeground = properties.ActivityDetailTitleForeground;
                            ActivityDetailBackgroundSource = properties.ActivityDetailBackgroundSource;
                        }
                        PriceType = activitymessage.PriceType;
                        // The current id joins any ids left from earlier failed reports, and the
                        // whole list is sent.
                        ReadedSiteId.Add(SiteID);
                        //上报已读活动一次
                        HttpBaseResponse<NullResponse> reportDataRes;
                        // The UI is already updated at this point; the method returns to its
                        // caller here and resumes after the server answers.
                        reportDataRes = await ActivitiesInfoRequest.ReportSiteShowAsync(ReadedSiteId);
                        // A null response or a non-zero code keeps the list, so these ids are sent
                        // again after the next message is shown.
                        if (reportDataRes == null || reportDataRes.ErrorCode != 0)
                        {
                            VolcDataRequestManager.Instance.Post(VolcEvents.Site_SHOW_REPORT_ERROR, new Newtonsoft.Json.Linq.JObject() { { "errorcode", reportDataRes?.ErrorCode }, { "errormsg", reportDataRes?.ErrorMessage }, { "ReadedSiteId", ReadedSiteId.ToString() } });
                        }
                        else
                        {
                            // The list is cleared only after the server accepts the report.
                            ReadedSiteId.Clear();
                            VolcDataRequestManager.Instance.Post(VolcEvents.Site_SHOW_REPORT, new Newtonsoft.Json.Linq.JObject() { { "ReadedSiteId", ReadedSiteId.ToString() } });
                        }
                        // The show event and the exposure tracking are sent whether or not the
                        // server report succeeded.
                        VolcDataRequestManager.Instance.Post(VolcEvents.Site_SHOW, new Newtonsoft.Json.Linq.JObject() { { "Siteid", SiteID } });
                        DataReporter.TrackEvent("OperationMessageExposure", new Dictionary<string, object> { { "from_page", "site" }, { "activityid", SiteID } });
                    }
                }
                else
                {
                    // Nothing left to show, so the window closes and Wnd_Closed runs.
                    ColdStartwnd.Close();
                }
            }
            catch (Exception ex)
            {
                // Any error while loading a message logs it and closes the window, which also
                // drops the rest of the queue.
                LogUtil.LogError(ex, "Show Cold Start Error");
                ColdStartwnd.Close();
            }
        }

        /// <summary>
        /// Acts on the current message by its type string; each branch starts its flow and posts a
        /// SiteEvent and a ClaimButtonClick event with that branch's labels.
        /// </summary>
        private void ActivityClick()
        {
            if (ActivityType == "1")//充值礼包
            {
                // GetCommonPackage and GetTimeLimitedPackage check this value after their request
                // returns and show the reward notification only while it is still ColdStart.
                Global.OpenActivityAddress = Global.OpenActivityAddressType.ColdStart;
                if (PriceType == 1)//1钻石直充2虚拟币直充
                {
                    // In the "cn" area the in-app payment dialog opens with this window as its
                    // owner window; elsewhere an international order is placed with the stripe pay
                    // mode.
                    if (Helper.Config.AREA == "cn")
                    {
                        ModalDialogManager.ShowDialog(DialogType.ActivityPaymentPopup, new AcyivityToAcyivityPaymentInfo() { ActivityInfo = new ActivityInfo() { from = "ColdStart", pay_package_id = PayPackageId, item_id = SiteID, item_type = ActivityType }, ActivityWnd = ColdStartwnd });
                    }
                    else
                    {
                        // The string ids are parsed back to integers, and ItemType is fixed at 1
                        // to match this branch.
                        InternationalOrders(new PetService.Http.Activity.GlobalOrderInfoRequest() { PayPackageId = Convert.ToInt32(PayPackageId), PayMode = "stripe", ItemId = Convert.ToInt32(SiteID), ItemType = 1, PayFrom = "ColdStart" });
                    }
                }
                else if (PriceType == 2 || PriceType == 3)
                {
                    // ActivityType is "1" in this branch, so the item type sent is 1.
                    GetPackageByVirtualCurrency(Convert.ToInt32(PayPackageId), Convert.ToInt32(SiteID), Convert.ToInt32(ActivityType));
                }
                // Posted right after the purchase flow is started, before it finishes, because the
                // order methods return at their first await.
                VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "mail_click_btn" }, { "operation_id", SiteID }, { "resource_update_info", "购买礼包" } });
                DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "mail_click_btn" }, { "operation_id", SiteID }, { "resource_update_info", "购买礼包" } });
            }
            else if (ActivityType == "2")//活动界面图片跳转
            {
                // Each item type opens its page on the UI thread and then closes this window, so
                // the remaining queued messages are dropped by Wnd_Closed.
                if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.UGCPackage)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Category is "1" only when IsOfficial is true; false or a missing value
                        // gives "0".
                        OPenUGCDetailInfo openugcdetailinfo = new OPenUGCDetailInfo
                        {
                            id = ResourceUpdateInfo.ItemId.ToString(),
                            category = ResourceUpdateInfo.IsOfficial.HasValue ? (ResourceUpdateInfo.IsOfficial.Value ? "1" : "0") : "0"
                        };
                        PetDesktopApp.Views.Set.Set.OPenUGCDetail(openugcdetailinfo);
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_UGC_detail" }, { "operation_id", SiteID }, { "resource_update_info", "角色页面" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_UGC_detail" }, { "operation_id", SiteID }, { "resource_update_info", "角色页面" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.GamePackage)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PetDesktopApp.Views.Set.Set.OPenGameDetail(new OPenGameDetailInfo() { gameId = ResourceUpdateInfo.ItemId.ToString(), gameName = ResourceUpdateInfo.ItemName });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_game_detail" }, { "operation_id", SiteID }, { "resource_update_info", "游戏库" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_game_detail" }, { "operation_id", SiteID }, { "resource_update_info", "游戏库" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.SkinPackage)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // A skin opens the character's detail page, using CharacterId as the id
                        // plus FigureId to select the skin.
                        OPenUGCDetailInfo openugcdetailinfo = new OPenUGCDetailInfo
                        {
                            id = ResourceUpdateInfo.CharacterId.ToString(),
                            figure_id = ResourceUpdateInfo.FigureId.ToString(),
                            category = ResourceUpdateInfo.IsOfficial.HasValue ? (ResourceUpdateInfo.IsOfficial.Value ? "1" : "0") : "0"
                        };
                        PetDesktopApp.Views.Set.Set.OPenUGCDetail(openugcdetailinfo);
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_UGC_detail" }, { "operation_id", SiteID }, { "resource_update_info", "皮肤详情" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_UGC_detail" }, { "operation_id", SiteID }, { "resource_update_info", "皮肤详情" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.MallItem)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PetDesktopApp.Views.Set.Set.OpenItemDetail(ResourceUpdateInfo.ItemId.ToString());
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_propitem" }, { "operation_id", SiteID }, { "resource_update_info", "商城" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_propitem" }, { "operation_id", SiteID }, { "resource_update_info", "商城" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.MainStoryPackages)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The story window is told it was opened from this popup through the from
                        // value "COLDSTART".
                        ModalDialogManager.ShowDialog(DialogType.StoryLineWindow, new StoryOpenInfo() { Url = ResourceUpdateInfo.Url, from = "COLDSTART", QuestOperationVersion = ResourceUpdateInfo?.QuestOperationVersion });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_story" }, { "operation_id", SiteID }, { "resource_update_info", "主线剧情和挑战任务" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_story" }, { "operation_id", SiteID }, { "resource_update_info", "主线剧情和挑战任务" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.CharacterStory)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PetDesktopApp.Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo() { OpenStoryType = Global.OpenStoryType.TaskStory, OpenStoryInfo = ResourceUpdateInfo.ItemId.ToString() });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_character_story" }, { "operation_id", SiteID }, { "resource_update_info", "主线剧情列表" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_character_story" }, { "operation_id", SiteID }, { "resource_update_info", "主线剧情列表" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.Pass)
                {
                    // In this branch the analytics are posted before the page opens, unlike the
                    // other item types.
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_pass_page" }, { "operation_id", SiteID }, { "resource_update_info", "通行证" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_pass_page" }, { "operation_id", SiteID }, { "resource_update_info", "通行证" } });
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        //站内信活动界面通行证装扮获取通道
                        PetDesktopApp.Views.Set.Set.OpenPassPage(new PassOrganizeInfo() { From = "SiteNotification", SiteId=SiteID??"" });
                        ColdStartwnd.Close();
                    }));
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.Activity)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The activity page receives the item id as its value.
                        PetDesktopApp.Views.Set.Set.OpenActivityPage(new CommonStringAndInt { from = "SiteNotification", value = ResourceUpdateInfo.ItemId });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_activity_page" }, { "operation_id", SiteID }, { "resource_update_info", "活动页" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_activity_page" }, { "operation_id", SiteID }, { "resource_update_info", "活动页" } });

                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.ActivityStoryList)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The activity story list opens without an item id.
                        PetDesktopApp.Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo() { OpenStoryType = Global.OpenStoryType.ActivityStory });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_activity_story" }, { "resource_update_info", "活动故事列表" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_activity_story" }, { "operation_id", SiteID }, { "resource_update_info", "活动故事列表" } });
                }
                else if (ResourceUpdateInfo.ItemType == (int)ResourceUpdateInfoItemType.MembershipPage)//打开会员页面
                {
                    // SiteID is parsed as a 16-bit integer; a non-numeric id or one outside -32768
                    // to 32767, such as "40000", is swallowed and 0 is passed instead.
                    int siteid = 0;
                    try
                    {
                        siteid = Convert.ToInt16(SiteID);
                    }
                    catch { }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PetDesktopApp.Views.Set.Set.OpenMembershipPage(new CommonStringAndInt { from = "SiteNotification", value = siteid });
                        ColdStartwnd.Close();
                    }));
                    VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_membership_page" }, { "resource_update_info", "活动故事列表" } });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_membership_page" }, { "operation_id", SiteID }, { "resource_update_info", "活动故事列表" } });
                }
            }
            else if (ActivityType == "3")//领取限时礼包
            {
                // Set before claiming so the time-limited claim methods accept their result as
                // coming from this popup.
                Global.OpenActivityAddress = Global.OpenActivityAddressType.ColdStart;
                // A missing platform reads as 0 and matches neither branch, so only the analytics
                // below are sent.
                if (TimelimitedPackageplatfrom == 1 || TimelimitedPackageplatfrom == 3)
                {
                    GetTimeLimitedPackage(Convert.ToInt32(TimelimitedPackageID));
                }
                else if (TimelimitedPackageplatfrom == 2)
                {
                    GetTimeLimitedPackageForAPP(Convert.ToInt32(TimelimitedPackageID));
                }
                // The package id and platform are sent as doubles because of the property types.
                VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "open_get_limits_package" }, { "time_limits_package_id", TimelimitedPackageID }, { "time_limits_package_platfrom", TimelimitedPackageplatfrom }, { "resource_update_info", "显示礼包" } });
                DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "open_get_limits_package" }, { "operation_id", SiteID }, { "resource_update_info", "显示礼包" } });
            }
            else if (ActivityType == "4")//活动领取礼包
            {
                Global.OpenActivityAddress = Global.OpenActivityAddressType.ColdStart;
                // GetCommonPackage returns at once for a null or 0 id.
                GetCommonPackage(ActivityId);
                VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new Newtonsoft.Json.Linq.JObject() { { "from", "SiteNotification" }, { "event_fun", "get_activity_package" }, { "packageID", ActivityId }, { "resource_update_info", "领取活动礼包" } });
                DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object> { { "from_page", "site" }, { "event_fun", "get_activity_package" }, { "operation_id", SiteID }, { "resource_update_info", "领取活动礼包" } });
            }
        }
        /// <summary>
        /// Claims an activity reward, passing 3 as the second argument. On success it closes this
        /// window on the UI thread and shows the full-screen reward notification; on failure it
        /// shows the server message and moves on to the next queued message.
        /// </summary>
        private async void GetCommonPackage(int? packageId)
        {
            if (packageId == null || packageId == 0)
            {
                return;
            }
            HttpBaseResponse<TimeLimitedPackageRequest> res = await ClaimTimeLimitedPackageRequest.GetActivityRewardInfo(packageId, 3);
            // The property pattern is true only for a non-null response whose ErrorCode is 0.
            if (res is { ErrorCode: 0 })
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // If another flow changed the address while the request was pending, no
                    // notification is shown and the window stays open.
                    if (Global.OpenActivityAddress == Global.OpenActivityAddressType.ColdStart)
                    {
                        // The popup closes before the reward notification opens, and the
                        // notification's view model is filled with the popup data after ShowDialog
                        // is called.
                        ColdStartwnd.Close();
                        ReceiveAllPropsNotificationViewModel receiveAllPropsNotificationViewModel = new ReceiveAllPropsNotificationViewModel() { CloseCallback = null };
                        ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, receiveAllPropsNotificationViewModel);
                        receiveAllPropsNotificationViewModel.ParseGoodsInfoAndShowNotification(res.Data.PopupData);
                    }
                }));
            }
            else
            {
                // A failed claim shows the message and then loads the next queued message, closing
                // the window if none is left.
                DialogMessageBox.Show(res?.ErrorMessage);
                GetActivityProperties();
            }
        }
        /// <summary>
        /// Places an order for the international area. On success the payment popup opens with the
        /// returned code content and this window as parent; a null response or a non-zero code
        /// shows the order-failed text and posts an error event.
        /// </summary>
        private async void InternationalOrders(PetService.Http.Activity.GlobalOrderInfoRequest globalorderinforequest)
        {
            HttpBaseResponse<PetService.Http.Activity.GlobalOrderInfoResponse> response = await ActivitiesInfoRequest.GetGlobalOrderInfo(globalorderinforequest);
            if (response?.ErrorCode == 0)
            {
                ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new SetViewModel.WndAddStringInfoClass() { StringInfo = response.Data.CodeContent, Parentwnd = ColdStartwnd });
            }
            else
            {
                DialogMessageBox.Show(Language.OrderFailed + ":" + response?.ErrorMessage);
                VolcDataRequestManager.Instance.Post(VolcEvents.Notification_GetGlobalPayInfo_Error, new Newtonsoft.Json.Linq.JObject() { { "ErrorCode", response?.ErrorCode }, { "ErrorMsg", response?.ErrorMessage } });
            }
        }
        /// <summary>
        /// Buys a package with virtual currency and maps the response code: 41907 opens the item
        /// detail with id "1", 41912 opens the payment popup, and success with popup data publishes
        /// ActivityPaySucceed. Every other outcome shows the order-failed text and posts an error
        /// event.
        /// </summary>
        private async void GetPackageByVirtualCurrency(int? payPackageId, int? itemId, int? itemType)
        {
            if (payPackageId == null || itemId == null || itemType == null)
            {
                DialogMessageBox.Show(Language.OrderFailed);
            }
            HttpBaseResponse<PetService.Http.Activity.GetFreePackageResponse> response = await ActivitiesInfoRequest.GetPackageByVirtualCurrencyAsync(new PetService.Http.Activity.GlobalOrderInfoRequest() { PayPackageId = payPackageId, ItemId = itemId, ItemType = itemType, PayFrom = "ColdStart" });
            if (response?.ErrorCode == 41907)
            {
                PetDesktopApp.Views.Set.Set.OpenItemDetail("1");
            }
            else if (response?.ErrorCode == 41912)
            {
                ModalDialogManager.ShowDialog(DialogType.PaymentPopup, new SetViewModel.PaymentInfo() { Parentwnd = ColdStartwnd, From = "ColdStart" });
            }
            else if (response?.ErrorCode == 0 && !string.IsNullOrEmpty(response?.Data.PopupData))
            {
                // Subscribers to ActivityPaySucceed receive the items, with HaveOutstationGoods
                // set to false.
                if (ContainerLocator.Container != null)
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()
                        ?.Publish(new PaySucceedInfo() { ItemInfo = response?.Data.PopupData, HaveOutstationGoods = false });
                }
            }
            else
            {
                DialogMessageBox.Show(Language.OrderFailed + ":" + response?.ErrorMessage);
                VolcDataRequestManager.Instance.Post(VolcEvents.Notification_GetGlobalPayInfo_Error, new Newtonsoft.Json.Linq.JObject() { { "ErrorCode", response?.ErrorCode }, { "ErrorMsg", response?.ErrorMessage } });
            }
        }
        /// <summary>
        /// Claims a time-limited package by id in the same way as GetCommonPackage: close and show
        /// the reward notification on success, show the message and load the next message on
        /// failure.
        /// </summary>
        public async void GetTimeLimitedPackage(int? packageid)
        {
            if (packageid == null)
            {
                return;
            }
            HttpBaseResponse<TimeLimitedPackageRequest> res = await ClaimTimeLimitedPackageRequest.GetTimeLimitedPackageInfo(packageid);
            if (res is { ErrorCode: 0 })
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (Global.OpenActivityAddress == Global.OpenActivityAddressType.ColdStart)
                        {
                            ColdStartwnd.Close();
                            ReceiveAllPropsNotificationViewModel receiveAllPropsNotificationViewModel = new ReceiveAllPropsNotificationViewModel() { CloseCallback = null };
                            ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, receiveAllPropsNotificationViewModel);
                            receiveAllPropsNotificationViewModel.ParseGoodsInfoAndShowNotification(res.Data.PopupData);
                        }
                    }
                ));
            }
            else
            {
                DialogMessageBox.Show(res?.ErrorMessage);
                GetActivityProperties();
            }
        }
        /// <summary>
        /// Fetches promotion data for the package; if there is any, the promote dialog opens with
        /// this window as parent and the popup stays open, and otherwise the next queued message is
        /// loaded.
        /// </summary>
        public async void GetTimeLimitedPackageForAPP(int? packageid)
        {
            if (packageid == null)
            {
                return;
            }
            RelatedPopupDataInfo RelatedPopupData = await GetRequestInfo.GetRelatedPopupDataInfo(packageid);
            if (RelatedPopupData != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                        ModalDialogManager.ShowDialog(DialogType.ActivityPromote, new PromotePageInfo() { RelatedPopupData = RelatedPopupData, ParantWindow = ColdStartwnd })
                ));
            }
            else
            {
                GetActivityProperties();
            }
        }
        /// <summary>
        /// Opens the non-modal detail window for the current message, centered on this popup; as an
        /// owned WPF window it closes when the popup closes.
        /// </summary>
        private void ActivityDetailShow()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // 先创建窗体实例
                ActivityDetailWindow activitydetail = new ActivityDetailWindow(new OpenActivityDetailInfo()
                {
                    ActivityDetailBackgroundSource = ActivityDetailBackgroundSource,
                    ActivityDetailContent = ActivityDetailContent,
                    ActivityDetailContentForeground = ActivityDetailContentForeground,
                    ActivityDetailTitleForeground = ActivityDetailTitleForeground
                });

                // CenterOwner needs Owner, and both are set before Show.
                activitydetail.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                activitydetail.Owner = ColdStartwnd;

                // 直接显示窗口
                activitydetail.Show();
            }));
            // Posted once the detail window is shown.
            VolcDataRequestManager.Instance.Post(VolcEvents.COLDSTART_ACTIVITYDETAIL_SHOW);
        }

        /// <summary>
        /// Payload for the in-app payment dialog: the order details plus the popup window it
        /// belongs to.
        /// </summary>
        public class AcyivityToAcyivityPaymentInfo
        {
            public ActivityInfo ActivityInfo { get; set; }
            public Window ActivityWnd { get; set; }
        }
        /// <summary>
        /// Payload for the story window: its address, the caller name and the quest operation
        /// version.
        /// </summary>
        public class StoryOpenInfo
        {
            public string Url { get; set; }
            public string from { get; set; }
            public string QuestOperationVersion { get; set; }

        }
        /// <summary>
        /// Copy of the detail values handed to ActivityDetailWindow when it is created, so later
        /// message changes do not reach an open detail window through it.
        /// </summary>
        public class OpenActivityDetailInfo
        {
            public string ActivityDetailContent { get; set; }
            public string ActivityDetailContentForeground { get; set; }
            public string ActivityDetailTitleForeground { get; set; }
            public string ActivityDetailBackgroundSource { get; set; }
        }
    }
}
