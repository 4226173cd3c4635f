/*
 * Hosts a window built around a navigation view whose entries are mostly web pages registered with
 * a NavigationPageService, each with a fixed URL or a URL builder plus hooks that run when the
 * page is navigated to and when it is left. The static Open* methods can be called from any
 * thread: they marshal onto the UI dispatcher, store a one-shot deep-link value in a static field,
 * often publish a Prism event, and ask ModalDialogManager to show this window on a tab tag. The
 * page whose URL is built next reads those fields and then resets them. While a page is shown, its
 * OnNavigated hook subscribes handlers that reload the current webview or post JSON messages to
 * it, and its OnLeaved hook removes the same handlers. Each page's subscribe and unsubscribe calls
 * must stay paired so that no handler outlives its page.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control.Overlay;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using static PetDesktopApp.Helper.WebViewInterop;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Newtonsoft.Json;
using System.Threading.Tasks;
using static PetService.Http.Login.User;
using System.Diagnostics;
using PetDesktopApp.Web;
using PetDesktopApp.Domain.Model;
using System.Windows.Threading;
using PetDesktopApp.ViewModels;
using System.Collections.Generic;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// Set.xaml 的交互逻辑
    /// </summary>
    public partial class Set : FluentWindow, INonModalWndWithAppendPara
    {
        /// <summary>
        /// Tag passed to the constructor; RootNavigation_Loaded navigates to it once the navigation
        /// view has loaded, and a null or empty value means no initial navigation.
        /// </summary>
        private string defaultSelectView;
        /// <summary>
        /// Created in SetNavigatePageService and handed to RootNavigation as its page service; the
        /// message handlers below call its GetWebview() to reach the webview shown at that moment,
        /// and OnClosed disposes it.
        /// </summary>
        private NavigationPageService navigationService;
        /// <summary>
        /// The static fields below are shared by every Set instance and by the static Open*
        /// methods. Each one is a one-shot handoff: an opener writes it, and the matching page's
        /// URL builder or reload handler copies it into a query string and then resets it to empty
        /// or null, so the next plain visit to that tab loads its default page.
        /// </summary>
        public static string CharacterId = string.Empty;
        public static string FigureId = string.Empty;
        public static string CharacterCategory = string.Empty;
        public static string GameName = string.Empty;
        public static string GameId = string.Empty;
        public static string ItemId = string.Empty;
        public static string PageFrom = string.Empty;
        /// <summary>
        /// Read by the mainStory URL builder: a TaskStory value becomes tasklist?story_id=..., an
        /// ActivityStory value becomes activitycardlist, and either one is then cleared. Leaving
        /// the mainStory page also sets it to null.
        /// </summary>
        public static OpenStoryPageInfo StoryInfo = null;
        /// <summary>
        /// Its from and value members become the from and activityid query parameters of the
        /// activity page; null selects the bare activity server URL.
        /// </summary>
        public static CommonStringAndInt ActivityInfo = null;
        /// <summary>
        /// When not null, supplies the from and id query parameters of the membership page URL.
        /// </summary>
        public static CommonStringAndInt MembershipPageInfo = null;
        /// <summary>
        /// Per instance, unlike the static handoffs: OpenEntry writes it, the FAQ URL builder
        /// appends it as EntryId=..., and leaving the FAQ page empties it.
        /// </summary>
        public string EntryId = string.Empty;

        /// <summary>
        /// Written only by OpenPassPage and read by the PassPage URL builder, which turns its seven
        /// properties into query parameters and then sets the field back to null.
        /// </summary>
        private static PassOrganizeInfo passOrganizeInfo;

        /// <summary>
        /// The order of steps matters. InitializeComponent must run first so that DataContext and
        /// RootNavigation exist. The DataContext is cast to SetViewModel and its navigation items
        /// are initialised for the default tag. The window events are then hooked, and the pages
        /// are registered last so that RootNavigation_Loaded can navigate to defaultSelectView. If
        /// the DataContext is not a SetViewModel, vm is null and the next call throws.
        /// </summary>
        public Set(string defaultSelectView = null)
        {
            InitializeComponent();
            this.defaultSelectView = defaultSelectView;
            SetViewModel vm = this.DataContext as SetViewModel;
            vm.InitNavigationItemStatus(vm.NavigationItems, null, defaultSelectView);

            Loaded += Set_Loaded;
            Closed += Set_Closed;
            // Closing lets the view model run its OnClosing step before the window raises Closed
            // and OnClosed disposes its parts.
            Closing += (s, e) =>
            {
                vm.OnClosing();
            };

            SetNavigatePageService();
        }

        /// <summary>
        /// Undoes the two subscriptions made in Set_Loaded, then asks the main window view model to
        /// refresh its unread markers. It runs as the Closed event, which WPF raises from within
        /// base.OnClosed. By then the override below has already disposed the page service and the
        /// overlay and cleared DataContext.
        /// </summary>
        private void Set_Closed(object sender, EventArgs e)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenEntry>().Unsubscribe(OpenEntry);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateMainPageOverlayControlEvent>().Unsubscribe(UpdateMainPageOverlayControl);
            // The ?. operators skip the refresh without error when Container or the resolved view
            // model is null.
            MainWindowViewModel mainWindow = ContainerLocator.Container?.Resolve<MainWindowViewModel>();
            mainWindow?.UpdateNavigateUnReadStatus();
        }

        /// <summary>
        /// Posts MAIN_INTERFACE_SHOW, then subscribes the window-level handlers.
        /// ThreadOption.UIThread makes Prism deliver them on the UI thread whichever thread
        /// publishes. Subscribing in Loaded and unsubscribing in Closed keeps one subscription per
        /// open window.
        /// </summary>
        private void Set_Loaded(object sender, RoutedEventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.MAIN_INTERFACE_SHOW);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenEntry>().Subscribe(OpenEntry, ThreadOption.UIThread);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateMainPageOverlayControlEvent>().Subscribe(UpdateMainPageOverlayControl, ThreadOption.UIThread);
        }

        /// <summary>
        /// Removing the overlay and adding it back moves it to the last position in
        /// SetPage.Children, and a WPF panel draws later children above earlier ones.
        /// </summary>
        private void UpdateMainPageOverlayControl()
        {
            var overlay = OverlayMask;
            SetPage.Children.Remove(overlay);
            //遮罩Overlay需要再设置页上方否则会使界面上的控件失灵
            SetPage.Children.Add(overlay);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so a caller on a worker
        /// thread waits until the dialog call returns. The game fields are set for the next URL
        /// build. The event is published for a game library page that is already shown, whose
        /// handler reloads its webview directly. The window is then shown on the gamelibrary tag.
        /// </summary>
        public static void OPenGameDetail(OPenGameDetailInfo info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                GameName = info.gameName;
                GameId = info.gameId;
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenGameDetailEvent>()?.Publish(info);
                ModalDialogManager.ShowDialog(DialogType.Set, "gamelibrary");
            });
        }

        /// <summary>
        /// Same pattern as OPenGameDetail for the character store. id, figure_id and category are
        /// stored for the CharactorStore URL builder, the published event reaches a store page that
        /// is already shown, and the window is shown on the role tag.
        /// </summary>
        public static void OPenUGCDetail(OPenUGCDetailInfo info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                CharacterId = info.id;
                FigureId = info.figure_id;
                CharacterCategory = info.category;
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenUGCDetailEvent>()?.Publish(info);
                ModalDialogManager.ShowDialog(DialogType.Set, "role");
            });
        }
        /// <summary>
        /// Stores the item id for the shop URL builders, which turn a non-empty ItemId into
        /// proptypeid=0&amp;itemid=.... It publishes the id so that a shop page already shown can
        /// reload itself, then shows the LimitedTimeSale tag.
        /// </summary>
        public static void OpenItemDetail(string itemid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ItemId = itemid;
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Publish(itemid);
                //在本地显示
                ModalDialogManager.ShowDialog(DialogType.Set, "LimitedTimeSale");
            });
        }
        /// <summary>
        /// Only stores the story info and shows the mainStory tag. Nothing is published here, so a
        /// mainStory page that is already shown reloads only when something publishes
        /// OpenTaskStoryEvent.
        /// </summary>
        public static void OpenTaskStoryPage(OpenStoryPageInfo info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                StoryInfo = info;
                ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
            });
        }
        /// <summary>
        /// Instance handler, subscribed to the OpenEntry event in Set_Loaded, that can also be
        /// called directly. It records the FAQ entry for the FAQ URL builder and shows the
        /// FAQContents tag. When the FAQ page is already shown, the separate OnSetCmdToFAQWebEvent
        /// subscriber forwards the same entry to the page as a message.
        /// </summary>
        public void OpenEntry(string entryid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                EntryId = entryid;
                ModalDialogManager.ShowDialog(DialogType.Set, "FAQContents");
            });
        }
        /// <summary>
        /// Stores the info for the ActivityPage URL builder and publishes it for an activity page
        /// that is already shown; that page's RefreshActivityUrl handler then reloads with the new
        /// query before the window is shown on the ActivityTab tag.
        /// </summary>
        public static void OpenActivityPage(CommonStringAndInt activityInfo)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ActivityInfo = activityInfo;
                ContainerLocator.Container?.Resolve<IEventAggregator>().GetEvent<OpenActivityPageEvent>()?.Publish(activityInfo);
                ModalDialogManager.ShowDialog(DialogType.Set, "ActivityTab");
            });
        }
        /// <summary>
        /// Keeps the info for the PassPage URL builder, posts Pass_Page_Open with the same seven
        /// values as a JSON object, and shows the SignIn tag. A null info throws at the first
        /// property read, inside the Invoke call.
        /// </summary>
        public static void OpenPassPage(PassOrganizeInfo info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                passOrganizeInfo = info;
                JObject jsonObject = new JObject();
                jsonObject["from"] = info.From;
                jsonObject["characterId"] = info.CharacterId;
                jsonObject["figureId"] = info.FigureId;
                jsonObject["backgroundId"] = info.BackgroundId;
                jsonObject["bubbleId"] = info.BubbleId;
                jsonObject["ActivityId"] = info.ActivityId;
                jsonObject["SiteId"] = info.SiteId;
                VolcDataRequestManager.Instance.Post(VolcEvents.Pass_Page_Open, jsonObject);
                ModalDialogManager.ShowDialog(DialogType.Set, "SignIn");
            });
        }

        /// <summary>
        /// Stores the from/value pair that the membership URL builder reads, then shows the
        /// Membership tag.
        /// </summary>
        public static void OpenMembershipPage(CommonStringAndInt membershipPageInfo)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MembershipPageInfo = membershipPageInfo;
                ModalDialogManager.ShowDialog(DialogType.Set, "Membership");
            });
        }

        /// <summary>
        /// PageFrom is read once, by the AI tool page's OnNavigated hook, as the tab type of its
        /// ClickFirstTab event and is then emptied; an empty value there falls back to the fixed
        /// navigation bar label.
        /// </summary>
        public static void OpenAIToolPage(string from)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                PageFrom = from;
                ModalDialogManager.ShowDialog(DialogType.Set, "AITool");
            });
        }

        /// <summary>
        /// Registers the web-backed page types with a new NavigationPageService. Each
        /// WebviewPageConfig gives either a fixed Url or a UrlBuild callback that reads the static
        /// handoff fields, plus OnNavigated and OnLeaved hooks. The handlers are local delegates
        /// captured by both hooks of a page, so Unsubscribe receives the same delegate instance
        /// that Subscribe got. A new lambda written inside OnLeaved would not remove the earlier
        /// subscription.
        /// </summary>
        private void SetNavigatePageService()
        {
            navigationService = new NavigationPageService();
            #region  道具
            // Reload handler for the four shop pages while they are shown. It builds the same
            // proptypeid=0&itemid=... URL the builders use, reloads the current webview, and
            // clears ItemId. Example: the id "1001" reloads PROP_SERVE?proptypeid=0&itemid=1001.
            Action<string> OpenItemDetailInItem = (string itemid) =>
            {
                ItemId = itemid;
                navigationService.GetWebview().ReloadNavigate(new Uri($"{Config.PROP_SERVE}?proptypeid=0&itemid={ItemId}"));
                ItemId = string.Empty;
            };

            // Forwards a package refresh to the shown shop page as
            // {"cmd":"RefreshShopPackage","PackageId":n}. Convert.ToInt32 turns a null id into 0
            // and throws FormatException for non-numeric text, and it runs before the Dispatcher
            // block and its try. A failed PostWebMessage is logged and posted as
            // REPORT_TO_ACTIVITYPAGE.
            Action<string> RefreshShopPackageCmd = (string packageId) =>
            {
                if (navigationService.GetWebview() != null)
                {
                    JObject jsonObject = new JObject();
                    jsonObject["cmd"] = "RefreshShopPackage";
                    jsonObject["PackageId"] = Convert.ToInt32(packageId);
                    string resultjson = jsonObject.ToString();
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(resultjson, true);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report Message To Activity Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_ACTIVITYPAGE, new JObject
                            {
                                ["errormeassage"] = ex.ToString()
                            });
                        }
                    });
                }
            };

            // The four shop pages share one URL rule and differ only in proptypeid: 4 here, 1 for
            // GiftPackPage, 2 for PropPage and 3 for DoubiPage. A pending ItemId replaces that
            // rule with proptypeid=0&itemid=.... Example: an empty ItemId gives
            // PROP_SERVE?proptypeid=4, while "55" gives PROP_SERVE?proptypeid=0&itemid=55, and
            // ItemId is emptied either way.
            navigationService.Regist(typeof(LimitedTimeSalePage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = new Uri(string.IsNullOrEmpty(ItemId) ? $"{Config.PROP_SERVE}?proptypeid=4" : $"{Config.PROP_SERVE}?proptypeid=0&itemid={ItemId}");
                    ItemId = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    this.ReportOpenPage(UserActionType.OpenLimittedTimeSalePage);
                    // Each shop page subscribes the item reload and package refresh handlers here,
                    // and its OnLeaved removes the same two delegates.
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Subscribe(OpenItemDetailInItem, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Subscribe(RefreshShopPackageCmd, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.PROPS_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {
                    // Emptying ItemId on leave keeps an item id that was stored but never consumed
                    // from carrying over into the next shop visit.
                    ItemId = string.Empty;
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Unsubscribe(RefreshShopPackageCmd);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Unsubscribe(OpenItemDetailInItem);
                }
            });
            navigationService.Regist(typeof(GiftPackPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = new Uri(string.IsNullOrEmpty(ItemId) ? $"{Config.PROP_SERVE}?proptypeid=1" : $"{Config.PROP_SERVE}?proptypeid=0&itemid={ItemId}");
                    ItemId = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    this.ReportOpenPage(UserActionType.OpenLimittedTimeSalePage);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Subscribe(OpenItemDetailInItem, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Subscribe(RefreshShopPackageCmd, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.PROPS_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {
                    ItemId = string.Empty;
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Unsubscribe(RefreshShopPackageCmd);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Unsubscribe(OpenItemDetailInItem);
                }
            });
            // Same rule as the other shop builders, written as if/else: proptypeid=2 when no item
            // is pending.
            navigationService.Regist(typeof(PropPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = null;
                    if (string.IsNullOrEmpty(ItemId))
                    {
                        uri = new Uri($"{Config.PROP_SERVE}?proptypeid=2");
                    }
                    else
                    {
                        uri = new Uri($"{Config.PROP_SERVE}?proptypeid=0&itemid={ItemId}");
                    }
                    ItemId = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    this.ReportOpenPage(UserActionType.OpenLimittedTimeSalePage);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Subscribe(OpenItemDetailInItem, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Subscribe(RefreshShopPackageCmd, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.PROPS_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {
                    ItemId = string.Empty;
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Unsubscribe(RefreshShopPackageCmd);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Unsubscribe(OpenItemDetailInItem);
                }
            });
            navigationService.Regist(typeof(DoubiPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = new Uri(string.IsNullOrEmpty(ItemId) ? $"{Config.PROP_SERVE}?proptypeid=3" : $"{Config.PROP_SERVE}?proptypeid=0&itemid={ItemId}");
                    ItemId = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    this.ReportOpenPage(UserActionType.OpenLimittedTimeSalePage);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Subscribe(OpenItemDetailInItem, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Subscribe(RefreshShopPackageCmd, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.PROPS_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {
                    ItemId = string.Empty;
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PaySucceedRefreshShopPackage>()?.Unsubscribe(RefreshShopPackageCmd);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenItemDetailEvent>()?.Unsubscribe(OpenItemDetailInItem);
                }
            });
            #endregion
            #region FAQ
            // While the FAQ page is shown, an OpenEntry publish reaches both this handler and the
            // window's OpenEntry method. This handler posts
            // {"command":"OpenEntry","param":{"Entryid":"..."}} to the webview so the loaded page
            // can move to that entry. Failures are logged and posted as REPORT_TO_FAQ_ERROR.
            System.Action<string> OnSetCmdToFAQWebEvent = (string EntryId) =>
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "OpenEntry";
                JObject paramobject = new JObject();
                paramobject["Entryid"] = EntryId;
                jsonObject["param"] = paramobject;
                string resultjson = jsonObject.ToString();
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        navigationService.GetWebview().PostWebMessage(resultjson, true);
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "Report Message To FAQ Page Error:" + ec.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_FAQ_ERROR, new JObject
                        {
                            ["errormeassage"] = ec.ToString()
                        });
                    }
                });
            };
            navigationService.Regist(typeof(FAQPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    // this.EntryId is appended as is, so an empty value yields FQA_SERVE/?EntryId=
                    // with no entry. The value is cleared in OnLeaved, not here.
                    return new Uri($"{Config.FQA_SERVE}/?EntryId={this.EntryId}");
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenEntry>().Subscribe(OnSetCmdToFAQWebEvent, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.FAQ_FAQ_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenEntry>().Unsubscribe(OnSetCmdToFAQWebEvent);
                    this.EntryId = string.Empty;
                }
            });
            #endregion
            #region feedBack
            // Fixed URL with no event subscriptions, so OnLeaved has nothing to undo.
            navigationService.Regist(typeof(FeedbackWeb), new WebviewPageConfig()
            {
                Url = Config.FEEDBACK_SERVE,
                OnNavigated = (ICommonWebView webview) =>
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.FAQ_FEEDBACK_PAGE);
                },
                OnLeaved = (ICommonWebView webview) =>
                {

                }
            });
            #endregion
            #region IM
            // Sent to the chat page as {"command":"SetPrivacyPasswordSucceed"} when
            // IMForgetPasswordUpdateSucceed is published while that page is shown; failures are
            // logged and posted as REPORT_TO_IM_ERROR.
            System.Action OnPrivacyPasswordSetToIMWebEvent = () =>
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "SetPrivacyPasswordSucceed";
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), true);
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "Report Message To IM Page Error:" + ec.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_IM_ERROR, new JObject
                        {
                            ["errormessage"] = ec.ToString()
                        });
                    }
                });
            };
            navigationService.Regist(typeof(ChatPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    // The config value falls back to "0" when null, and the privacy flag falls
                    // back to false when DataContext is not a SetViewModel. A bool is interpolated
                    // as True or False, for example
                    // WEB_IM_URL/?notShowReloadTopicDialog=0&privacyModeOpen=False.
                    string config = Global.Container.Resolve<IConfigReaderProvider>().GetConfig().NotShowReloadTopicDialog ?? "0";
                    bool privacyModeOpen = (this.DataContext as SetViewModel)?.IsPrivacyModeOpenToIm ?? false;
                    return new Uri($"{Config.WEB_IM_URL}/?notShowReloadTopicDialog={config}&privacyModeOpen={privacyModeOpen}");
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.CHAT_PAGE);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<IMForgetPasswordUpdateSucceed>().Subscribe(OnPrivacyPasswordSetToIMWebEvent, ThreadOption.UIThread);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    // The handler is removed first, then {"command":"close"} is posted to the
                    // webview passed to this hook. Dispatcher.Invoke rethrows an exception from
                    // its delegate to the caller, so a failing post ends up in the catch and is
                    // only logged.
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<IMForgetPasswordUpdateSucceed>().Unsubscribe(OnPrivacyPasswordSetToIMWebEvent);
                    try
                    {
                        JObject jsonObject = new JObject();
                        jsonObject["command"] = "close";
                        this.Dispatcher.Invoke(() =>
                        {
                            webView.PostWebMessage(jsonObject.ToString(), true);
                        });
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "try post close message to imweb");
                    }
                }
            });
            #endregion
            #region GetUser
            // Forwards a raw command string from UGCWebCmdManager to the current webview, and ?.
            // skips the post when there is none. The character store and the pass page both
            // register this same delegate, and each unregisters it when left.
            System.Action<string> OnUGCCMDToUGCWebEvent = (string cmd) =>
            {
                navigationService.GetWebview()?.PostWebMessage(cmd, true);
            };
            // Reload handler for the shown character store. It stores the three values, reloads
            // characterdetail?id=..&figure_id=..&category=.., then empties them. Example: id "12",
            // figure_id "3" and category "a" give CHARACTER_STORE_SERVE followed by
            // characterdetail?id=12&figure_id=3&category=a.
            System.Action<OPenUGCDetailInfo> OPenUGCDetailInUGC = (OPenUGCDetailInfo openUGCdetailinfo) =>
            {
                CharacterId = openUGCdetailinfo.id;
                FigureId = openUGCdetailinfo.figure_id;
                CharacterCategory = openUGCdetailinfo.category;
                navigationService.GetWebview().ReloadNavigate(new Uri($"{Config.CHARACTER_STORE_SERVE}characterdetail?id={CharacterId}&figure_id={FigureId}&category={CharacterCategory}"));
                CharacterId = string.Empty;
                FigureId = string.Empty;
                CharacterCategory = string.Empty;
            };
            navigationService.Regist(typeof(CharactorStore), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = null;
                    // For the tx_mascot product channel this builder opens characterdetail?id=33
                    // and ignores any pending character values; those values are still cleared
                    // below.
                    if (Config.ProductType == Config.ProductChannel.tx_mascot)
                    {
                        uri= new Uri($"{Config.CHARACTER_STORE_SERVE}characterdetail?id=33");
                    }
                    else
                    {
                        // Only CharacterId and CharacterCategory decide the branch. A pending
                        // FigureId on its own still yields the store root, which is the
                        // CHARACTER_STORE_SERVE Uri used unchanged.
                        if (string.IsNullOrEmpty(CharacterId) && string.IsNullOrEmpty(CharacterCategory))
                        {
                            uri = Config.CHARACTER_STORE_SERVE;
                        }
                        else
                        {
                            uri = new Uri($"{Config.CHARACTER_STORE_SERVE}characterdetail?id={CharacterId}&figure_id={FigureId}&category={CharacterCategory}");
                        }
                    }
                    CharacterId = string.Empty;
                    FigureId = string.Empty;
                    CharacterCategory = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    UGCWebCmdManager.Instance.Register(OnUGCCMDToUGCWebEvent);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenUGCDetailEvent>()?.Subscribe(OPenUGCDetailInUGC, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.CHARATERSTORE_PAGE);
                    ReportOpenPage(UserActionType.OpenCharacterStorePage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    CharacterId = string.Empty;
                    FigureId = string.Empty;
                    CharacterCategory = string.Empty;
                    UGCWebCmdManager.Instance.UnRegister(OnUGCCMDToUGCWebEvent);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenUGCDetailEvent>()?.Unsubscribe(OPenUGCDetailInUGC);
                    // Leaving the store also asks the main window view model to refresh its unread
                    // markers, the same call Set_Closed makes.
                    ContainerLocator.Container?.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus();
                }
            });
            #endregion
            #region Task
            // Shared by the mainStory, challenge, daily, weekly, periodic, basic and pass pages.
            // The JSON is built by concatenation with TaskType and TaskId unquoted, so both must
            // print as numbers to form valid JSON. Example: TaskType 1 and TaskId 42 give
            // {"cmd":"RefreshList","task_type":1,"task_id":42}.
            Action<NotifityTaskInfo> RefreshTaskList = (NotifityTaskInfo taskInfo) =>
            {
                if (navigationService.GetWebview() != null)
                {
                    string resultjson = "{\"cmd\":\"RefreshList\",\"task_type\":" + taskInfo.TaskType + ",\"task_id\":" + taskInfo.TaskId + "}";
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(resultjson, true);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report MEssage To Task Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.TASK_REPORT_TO_TASKPAGE_ERROR, new JObject { ["errormeassage"] = ex.ToString() });
                        }
                    });
                }
            };
            // Posts {"cmd":"RefreshCharacterStory"} to the shown task page. The webview null check
            // happens before dispatching, and errors are posted as TASK_REPORT_TO_TASKPAGE_ERROR.
            Action RefreshCharacterStory = () =>
            {
                if (navigationService.GetWebview() != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        JObject jsonObject = new JObject();
                        jsonObject["cmd"] = "RefreshCharacterStory";
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), true);
                            }
                            catch (Exception ex)
                            {
                                LogUtil.LogError(ex, "Report MEssage To Task Page Error:" + ex.Message);
                                VolcDataRequestManager.Instance.Post(VolcEvents.TASK_REPORT_TO_TASKPAGE_ERROR, new JObject { ["errormessage"] = ex.ToString() });
                            }
                        });
                    });
                }
            };

            // Reload handler used while mainStory is shown. It makes the same three-way choice as
            // the mainStory URL builder, but from the event argument rather than StoryInfo.
            // Example: TaskStory with OpenStoryInfo 8 reloads ACHIEVEMENT_SERVE followed by
            // tasklist?story_id=8, ActivityStory reloads activitycardlist, and null or any other
            // type reloads the #mainStory anchor.
            Action<OpenStoryPageInfo> OpenStoryPageInmainStory = (OpenStoryPageInfo stroryInfo) =>
            {
                // 0 通过storyid打开主线任务 ，1 通过 activity 类型打开主线任务
                Uri uri = null;
                if ((stroryInfo != null) && stroryInfo.OpenStoryType == Global.OpenStoryType.TaskStory)
                {
                        uri = new Uri($"{Config.ACHIEVEMENT_SERVE}tasklist?story_id={stroryInfo.OpenStoryInfo}");
                        stroryInfo = null;
                }
                else if (stroryInfo != null && stroryInfo.OpenStoryType == Global.OpenStoryType.ActivityStory)
                {
                    uri = new Uri($"{Config.ACHIEVEMENT_SERVE}activitycardlist");
                    stroryInfo = null;
                }
                else
                {
                        uri = new Uri($"{Config.ACHIEVEMENT_SERVE}#mainStory");
                }
                navigationService.GetWebview().ReloadNavigate(uri);
            };

            navigationService.Regist(typeof(mainStory), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = null;
                    // StoryInfo is reset here only when one of the two story branches uses it; the
                    // fallback #mainStory URL leaves it unchanged, and OnLeaved sets it to null.
                    if ((StoryInfo != null) && StoryInfo.OpenStoryType == Global.OpenStoryType.TaskStory)
                    {
                            uri = new Uri($"{Config.ACHIEVEMENT_SERVE}tasklist?story_id={StoryInfo.OpenStoryInfo}");
                            StoryInfo = null;
                    }
                    else if (StoryInfo != null && StoryInfo.OpenStoryType == Global.OpenStoryType.ActivityStory)
                    {
                        uri = new Uri($"{Config.ACHIEVEMENT_SERVE}activitycardlist");
                        StoryInfo = null;
                    }
                    else
                    {
                            uri = new Uri($"{Config.ACHIEVEMENT_SERVE}#mainStory");
                    }
                    return uri;
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    // mainStory is the only task page that also listens for OpenTaskStoryEvent.
                    // The other five subscribe only the list refresher and the character story
                    // refresher, and each page removes them again in its matching OnLeaved.
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenTaskStoryEvent>().Subscribe(OpenStoryPageInmainStory, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    StoryInfo = null;
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenTaskStoryEvent>().Unsubscribe(OpenStoryPageInmainStory);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            // challenge, daily, weekly, periodic and basic load fixed anchors on ACHIEVEMENT_SERVE
            // with the same hooks; each posts ACHIEVEMENT_PAGE and reports AchievementPage when
            // shown.
            navigationService.Regist(typeof(challenge), new WebviewPageConfig()
            {
                Url = new Uri($"{Config.ACHIEVEMENT_SERVE}#challenge"),
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            navigationService.Regist(typeof(daily), new WebviewPageConfig()
            {
                Url = new Uri($"{Config.ACHIEVEMENT_SERVE}#daily"),
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            navigationService.Regist(typeof(weekly), new WebviewPageConfig()
            {
                Url = new Uri($"{Config.ACHIEVEMENT_SERVE}#weekly"),
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            navigationService.Regist(typeof(periodic), new WebviewPageConfig()
            {
                Url = new Uri($"{Config.ACHIEVEMENT_SERVE}#periodic"),
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            navigationService.Regist(typeof(basic), new WebviewPageConfig()
            {
                Url = new Uri($"{Config.ACHIEVEMENT_SERVE}#basic"),
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Subscribe(RefreshCharacterStory, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ACHIEVEMENT_PAGE);
                    ReportOpenPage(UserActionType.AchievementPage);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Unsubscribe(RefreshCharacterStory);
                }
            });
            #endregion
            #region Activity
            // Posts {"cmd":"RefreshActivityPage"} to the shown activity page when
            // RefreshActivityPageEvent is published; nothing is sent when there is no webview.
            Action RefreshActivityPage = () =>
            {
                if (navigationService.GetWebview() != null)
                {
                    JObject jsonObject = new JObject();
                    jsonObject["cmd"] = "RefreshActivityPage";
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), true);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report Message To Activity Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_ACTIVITYPAGE, new JObject
                            {
                                ["errormeassage"] = ex.ToString()
                            });
                        }
                    });
                }
            };
            // Reload handler for OpenActivityPageEvent while the activity page is shown. Example:
            // from "banner" and value 7 reload ACTIVITYPAGR_SERVER?from=banner&activityid=7.
            // ActivityInfo holds the value only for this build and is reset to null afterwards, so
            // the builder's next run loads the bare URL.
            Action<CommonStringAndInt> RefreshActivityUrl = (CommonStringAndInt activityInfo) =>
            {
                ActivityInfo = activityInfo;
                Uri uri = new Uri($"{Config.ACTIVITYPAGR_SERVER}?from={ActivityInfo.from}&activityid={ActivityInfo.value}");
                navigationService.GetWebview().ReloadNavigate(uri);
                ActivityInfo = null;
            };
            // Sends {"cmd":"RefreshActivityShow","activityId":n} with the id as a JSON number; for
            // example, 7 gives "activityId":7.
            Action<int> RefreshActivityPrograss = (int activityId) =>
            {
                if (navigationService.GetWebview() != null)
                {
                    JObject jsonObject = new JObject();
                    jsonObject["cmd"] = "RefreshActivityShow";
                    jsonObject["activityId"] = activityId;
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), true);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report Message To Activity Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_ACTIVITYPAGE, new JObject
                            {
                                ["errormeassage"] = ex.ToString()
                            });
                        }
                    });
                }

            };
            navigationService.Regist(typeof(ActivityPage), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = null;
                    if (ActivityInfo == null)
                    {
                        uri = Config.ACTIVITYPAGR_SERVER;
                    }
                    else
                    {
                        uri = new Uri($"{Config.ACTIVITYPAGR_SERVER}?from={ActivityInfo.from}&activityid={ActivityInfo.value}");
                    }
                    // The OPEN_ACTIVITY_PAGE event is posted inside the builder before
                    // ActivityInfo is cleared, so it still carries the deep-link values. Without
                    // info it reports from "ActivityTab" and id 0.
                    VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_ACTIVITY_PAGE, new JObject
                    {
                        ["from"] = ActivityInfo?.from ?? "ActivityTab",
                        ["id"] = ActivityInfo?.value ?? 0
                    });
                    ActivityInfo = null;
                    return uri;
                },
                OnNavigated = (ICommonWebView webView) =>
                {
                    // Three subscriptions are made here, and OnLeaved removes the same three
                    // delegates.
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<RefreshActivityPageEvent>()?.Subscribe(RefreshActivityPage, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ActivityPrograssEvent>().Subscribe(RefreshActivityPrograss, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenActivityPageEvent>()?.Subscribe(RefreshActivityUrl, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.Activity_Page);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ActivityPrograssEvent>().Unsubscribe(RefreshActivityPrograss);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<RefreshActivityPageEvent>()?.Unsubscribe(RefreshActivityPage);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenActivityPageEvent>()?.Unsubscribe(RefreshActivityUrl);
                }
            });
            #endregion
            #region GameLibrary
            // Reload handler for the shown game library. Example: gameName "Chess" and gameId "9"
            // reload GAMELIBRARY_SERVER/game?gameName=Chess&gameId=9, after which both fields are
            // emptied.
            System.Action<OPenGameDetailInfo> OPenGameDetailInGame = (OPenGameDetailInfo openGamedetailinfo) =>
            {
                GameName = openGamedetailinfo.gameName;
                GameId = openGamedetailinfo.gameId;
                navigationService.GetWebview().ReloadNavigate(new Uri($"{Config.GAMELIBRARY_SERVER}/game?gameName={GameName}&gameId={GameId}"));
                GameName = string.Empty;
                GameId = string.Empty;
            };
            navigationService.Regist(typeof(GameLibrary), new WebviewPageConfig()
            {
                UrlBuild = () =>
                {
                    Uri uri = null;
                    // The plain library URL needs both GameId and GameName to be empty. If either
                    // one is set, the game detail path is used and the other value goes into the
                    // query as an empty string.
                    if (string.IsNullOrEmpty(GameId) && string.IsNullOrEmpty(GameName))
                    {
                        uri = new Uri($"{Config.GAMELIBRARY_SERVER}");
                    }
                    else
                    {
                        uri = new Uri($"{Config.GAMELIBRARY_SERVER}/game?gameName={GameName}&gameId={GameId}");
                    }
                    GameName = string.Empty;
                    GameId = string.Empty;
                    return uri;
                },
                OnNavigated = (ICommonWebView webView) =>
                {
                    this.ReportOpenPage(UserActionType.OpenGameLibraryPage);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenGameDetailEvent>()?.Subscribe(OPenGameDetailInGame, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.GAMELIBRARY_PAGE);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    GameName = string.Empty;
                    GameId = string.Empty;
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenGameDetailEvent>()?.Unsubscribe(OPenGameDetailInGame);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<CloseInstallationLocationWindow>()?.Publish();//当游戏库关闭时，告诉弹框关闭
                }
            });
            #endregion
            #region Archeive
            // Tells the shown archive page to refresh for a medal with
            // {"cmd":"RefreshArchive","type":"Medal","id":TypeId}. Unlike most messages in this
            // class, it passes false as PostWebMessage's second argument, and so does the task
            // variant below.
            Action<MedalMsgInfo> RefreshArchivePageForGetMedal = (MedalMsgInfo medalmsginfo) =>
            {
                if (navigationService.GetWebview() != null)
                {
                    JObject jsonObject = new JObject();
                    jsonObject["cmd"] = "RefreshArchive";
                    jsonObject["type"] = "Medal";
                    jsonObject["id"] = medalmsginfo.TypeId;
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), false);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report Message To Archive Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_ARCHIVE_ERROR, new JObject
                            {
                                ["errormeassage"] = ex.ToString()
                            });
                        }
                    });
                }
            };
            // Task variant of the archive refresh, with type "Task" and the task id. It listens to
            // the same RefreshTaskList event as the task pages, so one publish reaches whichever
            // of those pages is shown.
            Action<NotifityTaskInfo> RefreshArchivePageForGetTask = (NotifityTaskInfo taskInfo) =>
            {
                if (navigationService.GetWebview() != null)
                {
                    JObject jsonObject = new JObject();
                    jsonObject["cmd"] = "RefreshArchive";
                    jsonObject["type"] = "Task";
                    jsonObject["id"] = taskInfo.TaskId;
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            navigationService.GetWebview().PostWebMessage(jsonObject.ToString(), false);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.LogError(ex, "Report Message To Archive Page Error:" + ex.Message);
                            VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_ARCHIVE_ERROR, new JObject
                            {
                                ["errormeassage"] = ex.ToString()
                            });
                        }
                    });
                }
            };
            navigationService.Regist(typeof(ArchivePage), new WebviewPageConfig()
            {
                Url = Config.ARCHIVE_SERVER,
                OnNavigated = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ReciveMedalMsgEvent>()?.Subscribe(RefreshArchivePageForGetMedal, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshArchivePageForGetTask, ThreadOption.UIThread);
                    VolcDataRequestManager.Instance.Post(VolcEvents.ARCHIVE_PAGE);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ReciveMedalMsgEvent>()?.Unsubscribe(RefreshArchivePageForGetMedal);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshArchivePageForGetTask);
                }
            });
            #endregion
            #region PassPage
            // Sends {"command":"passpaysucceed"} to the shown pass page when the PassPaySucceed
            // event is published; failures are logged and posted as REPORT_TO_PASS_ERROR.
            Action PassPaySucceed = () =>
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "passpaysucceed";
                string resultjson = jsonObject.ToString();
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        navigationService.GetWebview().PostWebMessage(resultjson, true);
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "Report Message To Pass Page Error:" + ec.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_PASS_ERROR, new JObject
                        {
                            ["errormeassage"] = ec.ToString()
                        });
                    }
                });
            };

            navigationService.Regist(typeof(PassPage), new WebviewPageConfig()
            {

                UrlBuild = () =>
                {
                    // With info present, the query carries passfrom, characterId, figureId,
                    // backgroundId, bubbleId, ActivityId and SiteId, in that order. Example: From
                    // "shop" and CharacterId 5 start the query as
                    // ?passfrom=shop&characterId=5&figureId=..., and null info gives the bare
                    // PASSPAGE_SERVER URL.
                    string uri = string.Empty;
                    if (passOrganizeInfo == null)
                    {
                        uri = $"{Config.PASSPAGE_SERVER}";
                    }
                    else
                    {
                        uri = $"{Config.PASSPAGE_SERVER}?passfrom={passOrganizeInfo.From}&characterId={passOrganizeInfo.CharacterId}&figureId={passOrganizeInfo.FigureId}&backgroundId={passOrganizeInfo.BackgroundId}&bubbleId={passOrganizeInfo.BubbleId}&ActivityId={passOrganizeInfo.ActivityId}&SiteId={passOrganizeInfo.SiteId}";
                    }
                    
                    passOrganizeInfo = null;
                    return new Uri(uri);
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    // The pass page reuses the character store's UGC command forwarder and the
                    // shared task list refresher, so both are registered here and unregistered in
                    // OnLeaved.
                    ReportOpenPage(UserActionType.OpenPassPage);
                    UGCWebCmdManager.Instance.Register(OnUGCCMDToUGCWebEvent);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Subscribe(RefreshTaskList, ThreadOption.UIThread);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Subscribe(PassPaySucceed, ThreadOption.UIThread);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    UGCWebCmdManager.Instance.UnRegister(OnUGCCMDToUGCWebEvent);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshTaskList>().Unsubscribe(RefreshTaskList);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<PassPaySucceed>()?.Unsubscribe(PassPaySucceed);
                }
            });
            #endregion
            #region MembershipPage
            // Posts {"command":"membershipPaySucceed"} to the shown membership page; failures go
            // to the same log text and error event as the pass page messages.
            System.Action MembershipPaySuccessCmd = () =>
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "membershipPaySucceed";
                string resultjson = jsonObject.ToString();
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        navigationService.GetWebview().PostWebMessage(resultjson, true);
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "Report Message To Pass Page Error:" + ec.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_PASS_ERROR, new JObject
                        {
                            ["errormeassage"] = ec.ToString()
                        });
                    }
                });
            };

            // Sent as {"command":"membershipRefresh"} when CrossDayActiveEvent is published while
            // the membership page is shown.
            System.Action RefreshPageCmd = () =>
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "membershipRefresh";
                string resultjson = jsonObject.ToString();
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        navigationService.GetWebview().PostWebMessage(resultjson, true);
                    }
                    catch (Exception ec)
                    {
                        LogUtil.LogError(ec, "Report Message To Pass Page Error:" + ec.Message);
                        VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_PASS_ERROR, new JObject
                        {
                            ["errormeassage"] = ec.ToString()
                        });
                    }
                });
            };

            navigationService.Regist(typeof(MembershipPage), new WebviewPageConfig()
            {

                UrlBuild = () =>
                {
                    // Example: from "menu" and value 2 give Membership_SERVER?from=menu&id=2,
                    // while null info gives the bare server URL.
                    string uri = string.Empty;
                    if (MembershipPageInfo == null)
                    {
                        uri = $"{Config.Membership_SERVER}";
                    }
                    else
                    {
                        uri = $"{Config.Membership_SERVER}?from={MembershipPageInfo.from}&id={MembershipPageInfo.value}";
                    }
                    return new Uri(uri);
                },
                OnNavigated = (ICommonWebView webview) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<MembershipPaySuccess>().Subscribe(MembershipPaySuccessCmd, ThreadOption.UIThread);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CrossDayActiveEvent>().Subscribe(RefreshPageCmd, ThreadOption.UIThread);
                },
                OnLeaved = (ICommonWebView webView) =>
                {
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<MembershipPaySuccess>().Unsubscribe(MembershipPaySuccessCmd);
                    ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CrossDayActiveEvent>().Unsubscribe(RefreshPageCmd);
                }
            });
            #endregion

            #region BackpackPage
            // Fixed URL that only posts BACKPACK_PAGE when shown.
            navigationService.Regist(typeof(BackpackPage), new WebviewPageConfig()
            {
                Url = Config.BACKPACK_SERVER,
                OnNavigated = (ICommonWebView webView) =>
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.BACKPACK_PAGE);
                },
                OnLeaved = (ICommonWebView webView) =>
                {

                }
            });
            #endregion
            #region AIToolPage
            navigationService.Regist(typeof(DeepSeekPage), new WebviewPageConfig()
            {
                Url = Config.AITool_Server,
                OnNavigated = (ICommonWebView webView) =>
                {
                    // When the page is opened from the navigation bar, PageFrom is empty and the
                    // tab type is the fixed label. When OpenAIToolPage supplied a source, that
                    // text becomes the tab type. PageFrom is emptied after either post, so a later
                    // visit counts as a navigation bar click.
                    if (string.IsNullOrEmpty(PageFrom))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.ClickFirstTab, new JObject()
                        {
                            ["first_tab_name"] = "deepseek",
                            ["first_tab_type"] = "pc导航栏",
                            ["is_red_dot"] = false
                        });
                    }
                    else
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.ClickFirstTab, new JObject()
                        {
                            ["first_tab_name"] = "deepseek",
                            ["first_tab_type"] = $"{PageFrom??""}",
                            ["is_red_dot"] = false
                        });
                    }
                    PageFrom = string.Empty;
                },
                OnLeaved = (ICommonWebView webView) =>
                {

                }
            });
            #endregion
            // Giving the service to RootNavigation lets the navigation view resolve page tags to
            // the pages registered above. This must happen before any Navigate call, including the
            // one in RootNavigation_Loaded.
            this.RootNavigation.SetPageService((Wpf.Ui.IPageService)navigationService);
        }
        /// <summary>
        /// The page service and the overlay are disposed and DataContext is dropped before
        /// base.OnClosed, which raises Closed and so runs Set_Closed afterwards.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            navigationService.Dispose();
            OverlayMask.Dispose();
            DataContext = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// Navigation waits for the navigation view's own Loaded event; an empty defaultSelectView
        /// leaves the view's initial selection as it is.
        /// </summary>
        private void RootNavigation_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(defaultSelectView))
            {
                RootNavigation.Navigate(defaultSelectView);
            }
        }
        /// <summary>
        /// Retargets the open window to a tag. A tag that matches a top-level item with children is
        /// replaced by its first child's tag; for example, a parent "A" whose first child is tagged
        /// "A1" navigates to "A1". A leaf item or an unmatched tag is navigated as given. A null,
        /// non-string or empty parameter does nothing.
        /// </summary>
        public void OnActive(object para)
        {
            string pageTag = para as string;
            if (pageTag != null && !string.IsNullOrEmpty(pageTag))
            {
                SetViewModel vm = this.DataContext as SetViewModel;
                if (vm != null)
                {
                    foreach (NavigationViewItem item in vm.NavigationItems)
                    {
                        if (item.TargetPageTag.ToString() == pageTag)
                        {
                            if (item.MenuItems.Count != 0)
                            {
                                NavigationViewItem childItem = item.MenuItems[0] as NavigationViewItem;
                                // A first child that is not a NavigationViewItem keeps the parent
                                // tag.
                                pageTag = (childItem != null) ? childItem.TargetPageTag : pageTag;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                RootNavigation.Navigate(pageTag);
            }
        }
        /// <summary>
        /// Reports a page-open action for the current character, with the current Unix time in
        /// seconds cast to int. A non-zero ErrorCode is posted as REPORT_TO_SERVER_SIDE_FAILURE,
        /// together with the action name and a message holding the code and text, and is also
        /// logged. Because the method is async void, the hooks that call it carry on without
        /// waiting for the report.
        /// </summary>
        private async void ReportOpenPage(UserActionType useraction)
        {
            var ac_result = await PetService.Http.Login.User.ReportUserAction(useraction,
                                                       Global.CurrentCharaterId.ToString(),
                                                       cp_event_para: null, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            if (ac_result.ErrorCode != 0)
            {
                string msg = $"上报用户打开页面失败：{ac_result.ErrorCode},{ac_result.ErrorMessage}";
                VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE,
                       new JObject { ["report_type"] = useraction.ToString(), ["msg"] = msg });
                LogUtil.LogError(new Exception(msg), msg);
            }
        }

        private void RootNavigation_SelectionChanged(NavigationView sender, RoutedEventArgs args)
        {
            // Maps the selected item's Tag to a navigation event to post; a tag not listed here
            // posts nothing.
            switch (((sender.SelectedItem as Wpf.Ui.Controls.NavigationViewItem)?.Tag).ToString())
            {
                case "role":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_UGC);
                    break;
                case "Shop":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SHOPPING);
                    break;
                case "gamelibrary":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_GAME_LIB);
                    break;
                case "backpack":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_BACKPACK);
                    break;
                case "dialogue":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_IM);
                    break;
                case "control":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_CONTROL);
                    break;
                case "account":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_ACCOUNT);
                    break;
                case "general":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_UNIVERSAL);
                    break;
                case "sound":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_SOUND);
                    break;
                case "language":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_LANGUAGE);
                    break;
                case "achievement":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_TASK);
                    break;
                case "privacy":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_PRIVACY);
                    break;
                case "FAQContents":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_FAQ);
                    break;
                case "ContectUsTitle":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_CONTECT_US);
                    break;
                case "problem_feedback":
                    VolcDataRequestManager.Instance.Post(VolcEvents.CONTROL_PANEL_NAV_SET_FEEDBACK);
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
