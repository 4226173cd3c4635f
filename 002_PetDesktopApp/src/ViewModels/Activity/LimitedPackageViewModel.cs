/*
 * Shows queued promotional activity pages one at a time in a pop-up window, building each page at
 * runtime from server-supplied JSON styles into a Grid of positioned buttons and tooltip areas.
 * The constructor shows the first queued activity at once. The close command then either advances
 * to the next queued activity or closes the window when the queue is empty. Clicks on the
 * generated buttons are routed by button type to purchases, package claims, in-app navigation or
 * web links, each followed by analytics posts. Pay-success and progress events re-fetch the
 * current activity and rebuild the page, and closing the window unsubscribes handlers and drains
 * the shared cold-start queue.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.StartupPopupWindowDispatch;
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
using PetService;
using PetService.Http.Activity;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;

namespace PetDesktopApp.ViewModels.Activity
{
    /// <summary>
    /// View model for one activity window. It does not copy the activities it shows: it reads from
    /// the queue passed in by its creator, so items enqueued there later are still shown when the
    /// close command advances.
    /// </summary>
    public class LimitedPackageViewModel : BindableBase
    {
        /// <summary>
        /// Replaced in the constructor by the caller's queue instance, so the creator and this
        /// class share its contents. Items are removed as they are displayed, so the count covers
        /// only activities not yet shown.
        /// </summary>
        private ConcurrentQueue<ActivityList> _activityList = new();
        /// <summary>
        /// Window controlled by this view model. Closing it runs LimitedPackageWnd_Closed once that
        /// handler is attached, so the logout, empty-queue, navigation and error paths all end in
        /// the same teardown.
        /// </summary>
        private Window LimitedPackageWnd;

        #region Property

        /// <summary>
        /// Id of the activity currently on screen, null until the first page is built. Progress
        /// events and RefreshPageList use it to decide whether, and which, activity to re-fetch.
        /// </summary>
        private int? _activityId;

        public int? ActivityId
        {
            get => _activityId;
            set => SetProperty(ref _activityId, value);
        }

        /// <summary>
        /// Background image location of the current page, copied unchanged from the activity's
        /// ActivityImg.
        /// </summary>
        private string _limitedPackageWindowImageSource;

        public string LimitedPackageWindowImageSource
        {
            get => _limitedPackageWindowImageSource;
            set => SetProperty(ref _limitedPackageWindowImageSource, value);
        }

        /// <summary>
        /// Close button fill. An activity that has a close style but no close image gets a
        /// transparent brush, otherwise an image brush. Without a close style it is left as it was.
        /// </summary>
        private Brush _limitPackageCloseBackground;

        public Brush LimitPackageCloseBackground
        {
            get => _limitPackageCloseBackground;
            set => SetProperty(ref _limitPackageCloseBackground, value);
        }

        /// <summary>
        /// Nullable backing field whose getter maps null to 0. It starts at 100, so the close
        /// button has a size before any activity style sets one.
        /// </summary>
        private double? _limitedPackageWindowCloseHeight = 100;

        public double LimitedPackageWindowCloseHeight
        {
            get => _limitedPackageWindowCloseHeight ?? 0;
            set => SetProperty(ref _limitedPackageWindowCloseHeight, value);
        }

        /// <summary>
        /// Width counterpart of the close height: it starts at 100 and the getter maps null to 0.
        /// </summary>
        private double? _limitedPackageWindowCloseWidth = 100;

        public double LimitedPackageWindowCloseWidth
        {
            get => _limitedPackageWindowCloseWidth ?? 0;
            set => SetProperty(ref _limitedPackageWindowCloseWidth, value);
        }

        /// <summary>
        /// Default 2-pixel close border until a close style overrides it. The close-button
        /// properties are only assigned when an activity has a style, so a page without one keeps
        /// the previous page's close button look.
        /// </summary>
        private Thickness _limitedPackageWindowCloseBorderThickness = new(2, 2, 2, 2);

        public Thickness LimitedPackageWindowCloseBorderThickness
        {
            get => _limitedPackageWindowCloseBorderThickness;
            set => SetProperty(ref _limitedPackageWindowCloseBorderThickness, value);
        }

        /// <summary>
        /// Default red close-button border. Used until an activity's close style supplies its own
        /// colour, or Transparent when that style has no BorderBrush.
        /// </summary>
        private Brush _limitedPackageWindowCloseBorderBrush =
            (SolidColorBrush)new BrushConverter().ConvertFrom("#FF0000");

        public Brush LimitedPackageWindowCloseBorderBrush
        {
            get => _limitedPackageWindowCloseBorderBrush;
            set => SetProperty(ref _limitedPackageWindowCloseBorderBrush, value);
        }

        /// <summary>
        /// Top-left offset of the close button, built from the style's ExtendLeft and ExtendTop.
        /// Right and bottom are always 0.
        /// </summary>
        private Thickness _limitedPackageWindowCloseMargin;

        public Thickness LimitedPackageWindowCloseMargin
        {
            get => _limitedPackageWindowCloseMargin;
            set => SetProperty(ref _limitedPackageWindowCloseMargin, value);
        }

        /// <summary>
        /// Holds the Grid produced by SetPageShow. Assigning a new Grid swaps the whole page in one
        /// step, including on every refresh.
        /// </summary>
        private object _contentPresenterContent;

        public object ContentPresenterContent
        {
            get => _contentPresenterContent;
            set => SetProperty(ref _contentPresenterContent, value);
        }

        /// <summary>
        /// Getter substitutes an empty string for null, so a binding to it never receives null.
        /// </summary>
        private string _limitedPayBackImage;

        public string LimitedPayBackImage
        {
            get => _limitedPayBackImage ?? string.Empty;
            set => SetProperty(ref _limitedPayBackImage, value);
        }

        #endregion

        /// <summary>
        /// Bound to the close button. It runs UpdateOrCloseWindow, so a click shows the next queued
        /// activity and closes the window only once the queue is empty.
        /// </summary>
        public ICommand CloseNowLimitedPackageWindowCmd { get; set; }
        /// <summary>
        /// Order matters here. The first page is built before any event subscription exists.
        /// Pay-success, logout and progress handlers are registered with ThreadOption.UIThread
        /// because each one touches WPF objects. The Closed handler is attached last of all.
        /// </summary>
        public LimitedPackageViewModel(ConcurrentQueue<ActivityList> activitylist, Window window)
        {
            _activityList = activitylist;
            LimitedPackageWnd = window;
            // The command reuses the same method the constructor calls, so the first page and
            // every later page are taken from the queue in the same way.
            CloseNowLimitedPackageWindowCmd = new DelegateCommand(UpdateOrCloseWindow);
            UpdateOrCloseWindow();

            // The null-conditional chain tolerates a missing container or aggregator.
            // PaySuccessToRefresh is also triggered by this class's own publish in
            // GetPackageByVirtualCurrency.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()
                ?.Subscribe(PaySuccessToRefresh, ThreadOption.UIThread);

            // On logout, CloseWnd clears the dispatcher's pending activities before closing the
            // window.
            ContainerLocator.Container?.Resolve<IEventAggregator>().GetEvent<LogOutEvent>()
                .Subscribe(CloseWnd, ThreadOption.UIThread);
            // Progress events carry an activity id. RefreshPrograss compares that id with the
            // activity on screen before doing anything.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ActivityPrograssEvent>()
                .Subscribe(RefreshPrograss, ThreadOption.UIThread);
            // Attaches the teardown that unsubscribes the logout and pay-success handlers and
            // empties the cold-start queue.
            LimitedPackageWnd.Closed += LimitedPackageWnd_Closed;
        }

        /// <summary>
        /// Example: with activity 12 on screen, an event for 12 re-fetches and rebuilds the page,
        /// while an event for 15 does nothing. Before any page is shown, ActivityId is null, the
        /// lifted comparison is false, and every event is ignored.
        /// </summary>
        private void RefreshPrograss(int activityId)
        {
            if (ActivityId == activityId)
            {
                RefreshPageList();
            }
        }

        /// <summary>
        /// Logout handler. It clears the startup dispatcher's activity list first, so nothing is
        /// left to show once the window is gone. The string argument is not used.
        /// </summary>
        private void CloseWnd(string obj)
        {
            SingletonBase<StartupPopupWindowDispatcher>.Instance.ClearActivityList();
            LimitedPackageWnd?.Close();
        }

        /// <summary>
        /// Runs after the window has closed, whichever path closed it. It drops pending cold-start
        /// activities, removes two event subscriptions, and lets the startup popup dispatcher move
        /// on.
        /// </summary>
        private void LimitedPackageWnd_Closed(object sender, EventArgs e)
        {
            // Drains the static cold-start queue by dequeuing until TryDequeue returns false,
            // discarding every activity still waiting there. The loop body is empty because
            // TryDequeue itself removes each item.
            while (ColdStartViewModel._activityqueue.TryDequeue(out var activityinfo))
            {
            }

            // Unsubscribes using the same method delegate passed to Subscribe in the constructor,
            // which is how Prism locates the subscription to remove.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>()
                .Unsubscribe(CloseWnd);

            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()
                ?.Unsubscribe(PaySuccessToRefresh);
            // Called after the queue is drained and the handlers are removed, on every close of
            // this window.
            SingletonBase<StartupPopupWindowDispatcher>.Instance.ChangeShowPopupType();
        }

        /// <summary>
        /// The goods info is not read. Any pay-success event re-fetches the activity currently
        /// displayed, whichever activity the purchase came from.
        /// </summary>
        private void PaySuccessToRefresh(PaySucceedInfo goodsInfo)
        {
            RefreshPageList();
        }

        /// <summary>
        /// Advances the shared queue: it shows the next activity when one exists, otherwise it
        /// closes the window. Count and TryDequeue are separate calls, so if another reader empties
        /// the queue in between, TryDequeue returns false and the current page simply stays.
        /// </summary>
        private async void UpdateOrCloseWindow()
        {
            try
            {
                if (_activityList.Count > 0)
                {
                    if (_activityList.TryDequeue(out var activityinfo))
                    {
                        // SetPageShow is async void and not awaited. This method returns once the
                        // synchronous part of the page build has run, and the exposure report
                        // completes later.
                        SetPageShow(activityinfo);
                    }
                }
                else
                {
                    // Empty queue: closing here is the normal end of the activity sequence.
                    LimitedPackageWnd.Close();
                }
            }
            catch (Exception e)
            {
                // Failures here are only logged. The window stays open with whatever content it
                // already had.
                LogUtil.LogError(e, "Show Activity Error");
            }
        }

        /// <summary>
        /// Builds the whole page for one activity and reports its exposure. It is called for each
        /// newly dequeued activity and again by RefreshPageList after purchases or progress
        /// changes, so a refresh repeats the exposure report. Exceptions from JSON parsing, colour
        /// conversion or URI creation go to the catch, which closes the window.
        /// </summary>
        private async void SetPageShow(ActivityList activityInfo)
        {
            try
            {
                // Set first, so the notification cancel and the analytics below use this
                // activity's id, and later progress events can match it.
                ActivityId = activityInfo.ActivityId;
                LimitedPackageWindowImageSource = activityInfo.ActivityImg;
                // Close-button styling is applied only when a style JSON string is present.
                // Otherwise every close-button property keeps its current value.
                if (!string.IsNullOrEmpty(activityInfo.PushCloseStyle))
                {
                    // Throws on malformed JSON. A JSON null literal yields null, and the property
                    // reads below then throw. Both cases end in the catch, which closes the
                    // window.
                    var activityBtnStyle =
                        JsonSerializer.Deserialize<BtnStyleDeserializationInfo>(activityInfo.PushCloseStyle);
                    // Without a close image the button body is transparent, so only its border, if
                    // the style gives one, stays visible.
                    if (string.IsNullOrEmpty(activityInfo.PushCloseImg))
                    {
                        LimitPackageCloseBackground = new SolidColorBrush(Colors.Transparent);
                    }
                    else
                    {
                        // BeginInit and EndInit bracket the UriSource assignment so the image
                        // loads from the final URI. UriKind.RelativeOrAbsolute accepts both full
                        // URLs and relative paths.
                        var btncloseImage = new BitmapImage();
                        btncloseImage.BeginInit();
                        btncloseImage.UriSource =
                            new Uri(activityInfo.PushCloseImg, UriKind.RelativeOrAbsolute);
                        btncloseImage.EndInit();
                        LimitPackageCloseBackground = new ImageBrush(btncloseImage);
                    }

                    // Missing style values fall back to 0. Example: a style with no Height or
                    // Width gives a 0 by 0 close button instead of the 100-pixel default.
                    LimitedPackageWindowCloseHeight = activityBtnStyle.Height ?? 0;
                    LimitedPackageWindowCloseWidth = activityBtnStyle.Width ?? 0;
                    LimitedPackageWindowCloseBorderThickness = new Thickness(activityBtnStyle.BorderThickness ?? 0);
                    // ColorConverter accepts named colours and hex forms such as #AARRGGBB. An
                    // unrecognised string throws, and the catch closes the window.
                    LimitedPackageWindowCloseBorderBrush = new SolidColorBrush(
                        (Color)ColorConverter.ConvertFromString(
                            activityBtnStyle?.BorderBrush ?? "Transparent"));
                    // Only left and top come from the style; right and bottom stay 0.
                    LimitedPackageWindowCloseMargin =
                        new Thickness(activityBtnStyle.ExtendLeft ?? 0, activityBtnStyle.ExtendTop ?? 0, 0, 0);
                }

                // Every generated element goes into the single cell of this Grid with left and top
                // alignment, so margins act as x/y coordinates and later children draw over
                // earlier ones. Example: ExtendLeft 40 and ExtendTop 120 place an element's
                // top-left corner 40 pixels right of and 120 pixels below the grid's origin.
                Grid pageGrid = new Grid();
                // Each item can add a clickable button, a tooltip area, both or neither, depending
                // on its button type and which style strings it carries.
                foreach (var activityitem in activityInfo.ActivityItems)
                {
                    BtnStyleDeserializationInfo? activityBtnStyle = null;
                    // Buttons are built only for types in ViewBtnShow that also have a buy-button
                    // style. Example: type 3 with a style gets a button, type 7 never does, and
                    // type 1 without a style gets none.
                    if (ViewBtnShow.Contains(activityitem.ActivityBtnType ?? 0) &&
                        activityitem.ActivityBuyButtonStyle != null)
                    {
                        activityBtnStyle =
                            JsonSerializer.Deserialize<BtnStyleDeserializationInfo>(
                                activityitem.ActivityBuyButtonStyle);
                        // One image serves both the normal and the disabled state, and an empty
                        // DisableDesc becomes null. The Tag carries a BtnClickInfo with null ids
                        // mapped to 0, which ActivityBtnClick reads back when the button is
                        // clicked.
                        ActivityButton activityBtn = new ActivityButton()
                        {
                            Margin = new Thickness(activityBtnStyle.ExtendLeft ?? 0,
                                activityBtnStyle.ExtendTop ?? 0, 0, 0),
                            Width = activityBtnStyle.Width ?? 0,
                            Height = activityBtnStyle.Height ?? 0,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            BorderThickness = new Thickness(activityBtnStyle.BorderThickness ?? 0),
                            BorderBrush = new SolidColorBrush(
                                (Color)ColorConverter.ConvertFromString(
                                    activityBtnStyle?.BorderBrush ?? "Transparent")),
                            NormalImage = activityitem.ActivityBuyButtonImg,
                            DisableImage = activityitem.ActivityBuyButtonImg,
                            DisableDesc = string.IsNullOrEmpty(activityitem.BuyButtonDisableDesc)
                                ? null
                                : activityitem.BuyButtonDisableDesc,
                            Tag = new BtnClickInfo()
                            {
                                ActivityId = activityInfo.ActivityId ?? 0,
                                BtnId = activityitem.ActivityBtnId ?? 0,
                                BtnType = activityitem.ActivityBtnType ?? 0,
                                PackageId = activityitem.ActivityPackageId ?? 0,
                                Content = activityitem.ActivityContent,
                                PriceType = activityitem.PackageInfo?.PriceType
                            },
                        };

                        // Purchase-limit display needs all of these: a type 1 item, more than one
                        // allowed purchase, a known remaining count and a background image.
                        // Example: LimitBuyTimes 3, UserPayLeft 2 and an image give
                        // IsPurchaseLimit true with 2 of 3 left. LimitBuyTimes 1 gives false,
                        // though the counts are still copied.
                        activityBtn.PurchaseLimit = new ActivityButton.PurchaseLimitInfo(activityBtn)
                        {
                            IsPurchaseLimit =
                                activityitem.ActivityBtnType == 1 && activityitem.LimitBuyTimes.HasValue &&
                                activityitem.LimitBuyTimes > 1
                                && activityitem.UserPayLeft.HasValue &&
                                !string.IsNullOrEmpty(activityitem.LimitPayImg),
                            PurchaseLimitTimes = activityitem.LimitBuyTimes ?? 0,
                            PurchaseLeftTimes = activityitem.UserPayLeft ?? 0,
                            PurchaseLimitBkImage = activityitem.LimitPayImg ?? ""
                        };
                        // Lets the button receive mouse input where it overlaps the WindowChrome
                        // caption area, instead of that input being handled as title-bar input.
                        activityBtn.SetValue(WindowChrome.IsHitTestVisibleInChromeProperty, true);

                        // A missing DoAble counts as false, so a button is enabled only when the
                        // server sends true. ActivityBtnClick also rejects disabled buttons.
                        if (activityitem.DoAble ?? false)
                        {
                            activityBtn.IsEnabled = true;
                        }
                        else
                        {
                            activityBtn.IsEnabled = false;
                        }

                        // Clicks arrive through this callback together with the button itself, and
                        // its Tag identifies the item.
                        activityBtn.OnClickCallback = ActivityBtnClick;
                        pageGrid.Children.Add(activityBtn);
                    }

                    // Tooltip areas are built for types in GoodsBtnShow that carry an item style.
                    // Example: type 1 can get both a button and an area, while type 7 gets only
                    // the area.
                    BtnStyleDeserializationInfo? activityContentStyle = null;
                    if (GoodsBtnShow.Contains(activityitem.ActivityBtnType ?? 0) &&
                        activityitem.ActivityItemStyle != null)
                    {
                        activityContentStyle =
                            JsonSerializer.Deserialize<BtnStyleDeserializationInfo>(
                                activityitem.ActivityItemStyle);
                        // Invisible rectangle that shows the item description as a tooltip. The
                        // explicit transparent background makes the whole rectangle hit-testable,
                        // not just its border.
                        Border itemfocusborder = new()
                        {
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(activityContentStyle?.ExtendLeft ?? 0,
                                activityContentStyle?.ExtendTop ?? 0, 0, 0),
                            Height = activityContentStyle?.Height ?? 0,
                            Width = activityContentStyle?.Width ?? 0,
                            BorderBrush = new SolidColorBrush(
                                (Color)ColorConverter.ConvertFromString(
                                    activityContentStyle?.BorderBrush ?? "Transparent")),
                            BorderThickness =
                                new Thickness(activityContentStyle?.BorderThickness ?? 0),
                            ToolTip = activityitem.ActivityItemDesc,
                            Background = new SolidColorBrush(
                                (Color)ColorConverter.ConvertFromString("Transparent"))
                        };
                        // Same caption hit-test flag as the buttons, so tooltips also appear where
                        // an area overlaps the chrome.
                        itemfocusborder.SetValue(WindowChrome.IsHitTestVisibleInChromeProperty, true);
                        pageGrid.Children.Add(itemfocusborder);
                    }
                }

                // Assigning the new Grid drops the previous page's elements, so a refresh replaces
                // buttons instead of adding to them.
                ContentPresenterContent = pageGrid;
                // ReadedActivityId is static, so ids accumulate across instances until a report
                // succeeds. Example: if reporting activity 12 fails, the list stays ["12"], and
                // showing 15 later sends ["12", "15"] together.
                ReadedActivityId.Add($"{ActivityId}");
                // 在展示活动前，清除对应活动的本地推送通知计划
                PetDesktopApp.Helper.NotificationWindow.ActivityNotificationHelper.Instance.CancelShowActivityNotification(ActivityId ?? 0);
                // Awaited only after the page content is set, so a slow or failed report does not
                // delay rendering. The whole pending list is sent at once.
                var res = await ActivitiesInfoRequest.ReportActivityShowAsync(ReadedActivityId);
                if (res is not null && res.ErrorCode == 0)
                {
                    // Cleared only for a non-null response with error code 0. Any other result,
                    // including a null response, keeps the ids for the next report.
                    ReadedActivityId.Clear();
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_SHOW_REPORT, new JObject()
                    {
                        { "ReadedActivityId", ReadedActivityId.ToString() },
                    });
                }
                else
                {
                    // Failure analytics carry the server's error code and message. Both are null
                    // when no response came back.
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_SHOW_REPORT_ERROR, new JObject()
                    {
                        { "errorcode", res?.ErrorCode },
                        { "errormsg", res?.ErrorMessage },
                        { "ReadedActivityId", ReadedActivityId.ToString() },
                    });
                }

                // Posted whatever the report result was, and again every time the same activity is
                // refreshed.
                VolcDataRequestManager.Instance.Post(VolcEvents.ACTIVITY_SHOW, new JObject()
                {
                    { "activityid", ActivityId },
                });
                DataReporter.TrackEvent("OperationMessageExposure", new Dictionary<string, object>() {
                    { "from_page", "activity" },
                    { "activityid", ActivityId },
                });
            }
            catch (Exception exception)
            {
                // Any failure while building or reporting closes the window, which runs the normal
                // close teardown once that handler is attached.
                LogUtil.LogError("ShowActivity Page_Error");
                LimitedPackageWnd.Close();
            }
        }

        /// <summary>
        /// Per-button payload stored in Tag. The ids are filled with 0 when the server sends null.
        /// Content is read as ResourceUpdateInfo JSON for type 5 and as a URL for type 6.
        /// </summary>
        public class BtnClickInfo
        {
            public int? ActivityId { get; set; }
            public int? BtnId { get; set; }
            public int? BtnType { get; set; }
            public int? PackageId { get; set; }
            public string? Content { get; set; }
            public int? PriceType { get; set; }
        }

        /// <summary>
        /// Shape of the style JSON used for close buttons, buy buttons and item areas. Every field
        /// is optional and is read with 0, or Transparent for the brush, as fallback. The explicit
        /// names matter because System.Text.Json matches property names case-sensitively by
        /// default.
        /// </summary>
        public class BtnStyleDeserializationInfo
        {
            [System.Text.Json.Serialization.JsonPropertyName("ExtendLeft")]
            public double? ExtendLeft { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("ExtendTop")]
            public double? ExtendTop { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("Width")]
            public double? Width { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("Height")]
            public double? Height { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("BorderThickness")]
            public double? BorderThickness { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("BorderBrush")]
            public string? BorderBrush { get; set; }
        }

        /// <summary>
        /// Button types for which SetPageShow builds a clickable button.
        /// </summary>
        private static List<int> ViewBtnShow = new List<int>() { 1, 2, 3, 4, 5, 6 };
        /// <summary>
        /// Button types for which SetPageShow builds a tooltip area. Types 1 and 2 appear in both
        /// lists.
        /// </summary>
        private static List<int> GoodsBtnShow = new List<int>() { 1, 2, 7 };
        /// <summary>
        /// Public and static: pending exposure ids outlive any one window and are cleared only
        /// after a successful report in SetPageShow.
        /// </summary>
        public static List<string> ReadedActivityId = new List<string>();

        /// <summary>
        /// Dispatches a click by the BtnType in the button's Tag: 1 starts a payment, 2 and 11
        /// claim a package, 5 navigates inside the app and 6 opens a URL. Types 1, 2, 6, 11 and
        /// unlisted types fall through to re-fetch the current activity. Type 5 returns early,
        /// since its branches close the window.
        /// </summary>
        private async void ActivityBtnClick(ActivityButton? activitybutton)
        {
            // Ignores null buttons, buttons without a Tag and disabled buttons, so a disabled buy
            // button cannot start a purchase even if its callback fires.
            if (activitybutton is null || activitybutton.Tag is null || !activitybutton.IsEnabled)
            {
                return;
            }

            var activityBtnTag = activitybutton.Tag as BtnClickInfo;
            switch (activityBtnTag.BtnType ?? 0)
            {
                case 1:
                    // Set before branching on price type, so it is recorded even when the price
                    // type matches none of the branches.
                    Global.OpenActivityAddress = Global.OpenActivityAddressType.ActivityWindow;
                    // Price type 1 goes to a payment flow chosen by Config.AREA. The cn area opens
                    // the activity payment dialog with this window attached. Other areas first
                    // request a Stripe order through InternationalOrders.
                    if (activityBtnTag.PriceType == 1)
                    {
                        if (Helper.Config.AREA == "cn")
                        {
                            ModalDialogManager.ShowDialog(DialogType.ActivityPaymentPopup, new ColdStartViewModel.AcyivityToAcyivityPaymentInfo()
                            {
                                ActivityInfo = new ActivityInfo()
                                {
                                    from = "ActivityNotification",
                                    pay_package_id = activityBtnTag.PackageId.ToString(),
                                    item_id = activityBtnTag.BtnId.ToString(),
                                    item_type = "4"
                                },
                                ActivityWnd = LimitedPackageWnd
                            });
                        }
                        else
                        {
                            // Convert.ToInt32 on a nullable int turns null into 0. The Tag ids are
                            // already non-null here, because SetPageShow maps nulls to 0.
                            InternationalOrders(new GlobalOrderInfoRequest()
                            {
                                PayPackageId = Convert.ToInt32(activityBtnTag.PackageId),
                                PayMode = "stripe",
                                ItemId = Convert.ToInt32(activityBtnTag.BtnId),
                                ItemType = 4,
                                PayFrom = "Notification"
                            });
                        }
                    }
                    else if (activityBtnTag.PriceType == 2 || activityBtnTag.PriceType == 3)
                    {
                        // Price types 2 and 3 buy with virtual currency using item type 4. The
                        // call is not awaited, so the refresh at the end of this method runs
                        // before the purchase result. A success later publishes
                        // ActivityPaySucceed, which triggers another refresh.
                        GetPackageByVirtualCurrency(activityBtnTag.PackageId, activityBtnTag.BtnId, 4);
                    }

                    // The buy-click analytics are sent for every price type, including ones no
                    // branch above handles.
                    VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                    {
                        { "from", "ActivityNotification" },
                        { "event_fun", "activity_click_buy_btn" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "购买礼包" }
                    });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                        { "from_page", "activity" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "购买礼包" },
                    });
                    break;
                // Type 2 claims the item through the free-package endpoint. On success with popup
                // data, this window is hidden behind a full-screen notification that shows it
                // again when closed.
                case 2:
                    VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                    {
                        { "from", "ActivityNotification" },
                        { "event_fun", "activity_receive_btn" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" }
                    });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                        { "from_page", "activity" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" },
                    });
                    var res = await ActivitiesInfoRequest.GetActivityFreePackage(new GetFreePackageRequest()
                    {
                        ActivityId = activityBtnTag.ActivityId,
                        ItemId = activityBtnTag.BtnId,
                    });
                    // Success needs both error code 0 and non-empty PopupData. A zero code with
                    // empty popup data falls through to the failure message below.
                    if (res is not null && res.ErrorCode == 0)
                    {
                        if (!string.IsNullOrEmpty(res.Data?.PopupData))
                        {
                            // Runs the window and dialog work on the UI thread. The notification
                            // view model gets Show as its close callback before the dialog opens,
                            // so dismissing it brings the activity window back.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LimitedPackageWnd.Hide();
                                ReceiveAllPropsNotificationViewModel receiveAllPropsNotifincationModel = new ReceiveAllPropsNotificationViewModel()
                                {
                                    CloseCallback = new Action(LimitedPackageWnd.Show),
                                };
                                ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, receiveAllPropsNotifincationModel);
                                receiveAllPropsNotifincationModel.ParseGoodsInfoAndShowNotification(res.Data?.PopupData);

                                VolcDataRequestManager.Instance.Post(VolcEvents.Activity_Receive_Btn_Success, new JObject()
                                {
                                    { "from", "ActivityNotification" },
                                    { "operation_id", activityBtnTag.ActivityId },
                                    { "btn_id", activityBtnTag.BtnId },
                                    { "resource_update_info", "领取礼包" }
                                });
                            });
                            // Leaves the switch on the success path only. Every other outcome
                            // continues into the failure handling.
                            break;
                        }
                    }

                    // Shown for server errors and for a null response, in which case the text
                    // after the colon is empty.
                    DialogMessageBox.Show(Language.response_failed + ":" + res?.ErrorMessage);
                    LogUtil.LogError("Get Activity Free Package Error:" + res?.ErrorMessage);

                    VolcDataRequestManager.Instance.Post(VolcEvents.Activity_Receive_Btn_Fail, new JObject()
                    {
                        { "from", "ActivityNotification" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" }
                    });
                    break;
                // Type 5 needs a ResourceUpdateInfo JSON in Content. An empty string or a JSON
                // null returns with no navigation, analytics or refresh.
                case 5:
                    if (string.IsNullOrEmpty(activityBtnTag.Content))
                    {
                        return;
                    }
                    ResourceUpdateInfo? showAppInfo = JsonSerializer.Deserialize<ResourceUpdateInfo>(activityBtnTag.Content);
                    if (showAppInfo is null)
                    {
                        return;
                    }
                    // Each branch opens its target page and closes this window inside one Invoke,
                    // then posts analytics. IsOfficial maps true to "1" and false or null to "0".
                    if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.UGCPackage)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var ugcInfo = new OPenUGCDetailInfo()
                            {
                                id = showAppInfo.ItemId.ToString(),
                                category = showAppInfo.IsOfficial == null ? "0" : (showAppInfo.IsOfficial.Value ? "1" : "0"),
                            };
                            Views.Set.Set.OPenUGCDetail(ugcInfo);
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_UGC_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "角色页面" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_UGC_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "角色页面" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.GamePackage)
                    {
                        // Game detail uses the item id as the game id and passes the item name
                        // along.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OPenGameDetail(new Helper.EventBus.OPenGameDetailInfo()
                            {
                                gameId = showAppInfo.ItemId.ToString(),
                                gameName = showAppInfo.ItemName,
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "open_game_detail", "open_game_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "游戏库" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_game_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "游戏库" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.SkinPackage)
                    {
                        // Skin detail opens the UGC page with both the character id and the figure
                        // id, instead of the item id used for UGC packages.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var ugcInfo = new OPenUGCDetailInfo()
                            {
                                id = showAppInfo.CharacterId.ToString(),
                                figure_id = showAppInfo.FigureId.ToString(),
                                category = showAppInfo.IsOfficial == null ? "0" : (showAppInfo.IsOfficial.Value ? "1" : "0"),
                            };
                            Views.Set.Set.OPenUGCDetail(ugcInfo);
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_UGC_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "皮肤详情" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_UGC_detail" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "皮肤详情" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.MallItem)
                    {
                        // Mall items open the item detail page by item id.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OpenItemDetail(showAppInfo.ItemId.ToString());
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_propitem" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "商城" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_propitem" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "商城" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.MainStoryPackages)
                    {
                        // Story packages open a modal story window with the URL and quest version
                        // taken from the content.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ModalDialogManager.ShowDialog(DialogType.StoryLineWindow,
                            new ColdStartViewModel.StoryOpenInfo()
                            {
                                Url = showAppInfo.Url,
                                from = "ActivityNotification",
                                QuestOperationVersion = showAppInfo.QuestOperationVersion
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        // 埋点
                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_story" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "主线剧情和挑战任务" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_story" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "主线剧情和挑战任务" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.CharacterStory)
                    {
                        // Character stories open the main story list, with the item id passed as
                        // the story info.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo()
                            {
                                OpenStoryType = Global.OpenStoryType.ShowMainStoryList,
                                OpenStoryInfo = showAppInfo.ItemId.ToString(),
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_character_story" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "主线剧情列表" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_character_story" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "主线剧情列表" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.Pass)
                    {
                        // The pass page receives the clicked activity's id formatted as a string.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OpenPassPage(new PassOrganizeInfo()
                            {
                                From = "ActivityNotification",
                                ActivityId = $"{activityBtnTag.ActivityId}",
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_pass_page" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "通行证" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_pass_page" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "通行证" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.Activity)
                    {
                        // The activity page receives the target activity id from the content, not
                        // the id of the activity on screen.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OpenActivityPage(new CommonStringAndInt()
                            {
                                from = "ActivityNotification",
                                value = showAppInfo.ItemId,
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_activity_page" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "活动页" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_activity_page" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "活动页" }
                        });
                    }
                    else if (showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.ActivityStoryList)
                    {
                        // The activity story list is opened without an id.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo()
                            {
                                OpenStoryType = Global.OpenStoryType.ShowActivityStoryList,
                            });
                            this.LimitedPackageWnd.Close();
                        });

                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_activity_story" },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "活动故事列表" }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_activity_story" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "活动故事列表" }
                        });
                    }
                    else if(showAppInfo.ItemType == (int)ResourceUpdateInfoItemType.MembershipPage)
                    {
                        // Opens the membership page with the button id as its value, then closes
                        // this window. No analytics are posted for this branch.
                        Views.Set.Set.OpenMembershipPage(new Helper.EventBus.CommonStringAndInt()
                        {
                            from = "ActivityNotification",
                            value = activityBtnTag.BtnId
                        });
                        LimitedPackageWnd.Close();
                    }
                    // Returns instead of breaking, so no refresh runs after the window has closed.
                    // An ItemType matching no branch also returns with nothing done.
                    return;
                case 6:
                    // Type 6 reads Content as a URL: analytics first, then the link is opened and
                    // the window closed. An empty Content skips all of that and only the final
                    // refresh runs.
                    if (!string.IsNullOrEmpty(activityBtnTag.Content))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                        {
                            { "from", "ActivityNotification" },
                            { "event_fun", "open_web_url" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "网页：" + activityBtnTag.Content }
                        });
                        DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                            { "from_page", "activity" },
                            { "event_fun", "open_web_url" },
                            { "operation_id", activityBtnTag.ActivityId },
                            { "btn_id", activityBtnTag.BtnId },
                            { "resource_update_info", "网页：" + activityBtnTag.Content },
                        });
                        HyperlinkHelper.OpenLink(activityBtnTag.Content);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.LimitedPackageWnd.Close();
                        });
                    }
                    break;
                // Type 11 follows the type 2 flow but claims through GetActivityPackage, and its
                // analytics labels match the free-package claim.
                case 11:
                    VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                    {
                        { "from", "ActivityNotification" },
                        { "event_fun", "activity_receive_btn" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" }
                    });
                    DataReporter.TrackEvent("ClaimButtonClick", new Dictionary<string, object>() {
                        { "from_page", "activity" },
                        { "event_fun", "activity_receive_btn" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" },
                    });
                    var packageres = await ActivitiesInfoRequest.GetActivityPackage(new GetFreePackageRequest()
                    {
                        ActivityId = activityBtnTag.ActivityId,
                        ItemId = activityBtnTag.BtnId,
                    });
                    // Same success rule as type 2: a non-null response, error code 0 and non-empty
                    // PopupData.
                    if (packageres is not null && packageres.ErrorCode == 0)
                    {
                        if (!string.IsNullOrEmpty(packageres.Data?.PopupData))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LimitedPackageWnd.Hide();
                                ReceiveAllPropsNotificationViewModel receiveAllPropsNotifincationModel = new ReceiveAllPropsNotificationViewModel()
                                {
                                    CloseCallback = new Action(LimitedPackageWnd.Show),
                                };
                                ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, receiveAllPropsNotifincationModel);
                                receiveAllPropsNotifincationModel.ParseGoodsInfoAndShowNotification(packageres.Data?.PopupData);

                                VolcDataRequestManager.Instance.Post(VolcEvents.Activity_Receive_Btn_Success, new JObject()
                                {
                                    { "from", "ActivityNotification" },
                                    { "operation_id", activityBtnTag.ActivityId },
                                    { "btn_id", activityBtnTag.BtnId },
                                    { "resource_update_info", "领取礼包" }
                                });
                            });
                            break;
                        }
                    }

                    DialogMessageBox.Show(Language.response_failed + ":" + packageres?.ErrorMessage);
                    LogUtil.LogError("Get Activity Free Package Error:" + packageres?.ErrorMessage);

                    VolcDataRequestManager.Instance.Post(VolcEvents.Activity_Receive_Btn_Fail, new JObject()
                    {
                        { "from", "ActivityNotification" },
                        { "operation_id", activityBtnTag.ActivityId },
                        { "btn_id", activityBtnTag.BtnId },
                        { "resource_update_info", "领取礼包" }
                    });
                    break;
                default:
                    break;
            }
            // Checks the tag's id, but RefreshPageList re-fetches whichever activity is currently
            // on screen, so counts, purchase limits and enabled states follow the click.
            if (activityBtnTag.ActivityId.HasValue)
            {
                RefreshPageList();
            }
        }

        /// <summary>
        /// Public entry for re-rendering. It fetches the current activity's detail and rebuilds the
        /// page with SetPageShow, leaving the queue untouched. Without a current id it does
        /// nothing. On a null response or non-zero error code the old page stays as it is.
        /// </summary>
        public async void RefreshPageList()
        {
            if (!ActivityId.HasValue)
            {
                return;

            }
            var activityBaseResponse = await ActivitiesInfoRequest.GetActivityDetail(ActivityId.Value);
            if (activityBaseResponse is not null && activityBaseResponse.ErrorCode == 0)
            {
                // The rebuilt page repeats the exposure report and analytics inside SetPageShow.
                SetPageShow(activityBaseResponse.Data.ActivityDetail);
            }
        }

        /// <summary>
        /// Buys a package with virtual currency and routes the result by error code. 41907 opens
        /// item detail "1", and 41912 opens the payment popup attached to this window. 0 with popup
        /// data publishes ActivityPaySucceed. Anything else shows the order-failed message and
        /// posts the error.
        /// </summary>
        private async void GetPackageByVirtualCurrency(int? payPackageId, int? itemId, int? itemType)
        {
            // Any missing id stops the order before a request is sent.
            if (!payPackageId.HasValue || !itemId.HasValue || !itemType.HasValue)
            {
                DialogMessageBox.Show(Language.OrderFailed);
                return;
            }

            var res = await ActivitiesInfoRequest.GetPackageByVirtualCurrencyAsync(new GlobalOrderInfoRequest()
            {
                PayPackageId = payPackageId,
                ItemId = itemId,
                ItemType = itemType,
                PayFrom = "ColdStart"
            });
            if (res?.ErrorCode == 41907)
            {
                Views.Set.Set.OpenItemDetail("1");
            }
            else if (res?.ErrorCode == 41912)
            {
                ModalDialogManager.ShowDialog(DialogType.PaymentPopup, new SetViewModel.PaymentInfo()
                {
                    Parentwnd = this.LimitedPackageWnd,
                    From = "ActivityNotification",
                });
            }
            else if (res?.ErrorCode == 0 && !string.IsNullOrEmpty(res?.Data.PopupData))
            {
                // The publish reaches this class's own PaySuccessToRefresh, so a successful
                // purchase refreshes the page through the event rather than by a direct call.
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaySucceed>()
                    ?.Publish(new PaySucceedInfo()
                    {
                        ItemInfo = res?.Data.PopupData,
                        HaveOutstationGoods = false,
                    });
            }
            else
            {
                // Also reached for a null response and for error code 0 without popup data.
                DialogMessageBox.Show(Language.OrderFailed + ":" + res?.ErrorMessage);
                VolcDataRequestManager.Instance.Post(VolcEvents.Notification_GetGlobalPayInfo_Error, new JObject()
                {
                    { "ErrorCode", res?.ErrorCode },
                    { "ErrorMsg", res?.ErrorMessage },
                });
            }
        }

        /// <summary>
        /// Requests an order for non-cn areas. On error code 0 it opens the global payment popup
        /// with the returned CodeContent, attached to this window. Failures and null responses show
        /// the order-failed message and post the error code and message.
        /// </summary>
        private async void InternationalOrders(GlobalOrderInfoRequest globalorderinforequest)
        {
            var res = await ActivitiesInfoRequest.GetGlobalOrderInfo(globalorderinforequest);
            if (res?.ErrorCode == 0)
            {
                ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new SetViewModel.WndAddStringInfoClass()
                {
                    StringInfo = res.Data.CodeContent,
                    Parentwnd = this.LimitedPackageWnd
                });
            }
            else
            {
                DialogMessageBox.Show(Language.OrderFailed + ":" + res?.ErrorMessage);
                VolcDataRequestManager.Instance.Post(VolcEvents.Notification_GetGlobalPayInfo_Error, new JObject()
                {
                    { "ErrorCode", res?.ErrorCode },
                    { "ErrorMsg", res?.ErrorMessage },
                });
            }
        }
    }
}
