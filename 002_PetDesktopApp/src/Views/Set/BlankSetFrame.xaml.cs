/*
 * Hosts a web page in a draggable dialog window and keeps that page in step with the desktop app.
 * The constructor turns a route and a parameter object into the page URL. BlankSetFrame_Loaded
 * navigates to that URL and subscribes the frame to Prism events, and BlankSetFrame_Closed removes
 * the handlers again. Most handlers build a small JSON command and post it to the page on the UI
 * thread. Static helpers publish a route jump for an open frame and also ask ModalDialogManager to
 * show one, and SydaVikNotificationHandler turns a JSON notification into either action.
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetClient.Helper;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Activity;
using Prism.Events;
using Prism.Ioc;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.Compression;
using System.Net.Http;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System;
using PetDesktopApp.Helper.Login;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// BlankSetFrame.xaml 的交互逻辑
    /// </summary>
    public partial class BlankSetFrame : DialogWindow
    {
        /// <summary>
        /// Full page address built by the constructor. It stays null unless Config.ProductType
        /// matches the channel checked there, and BlankSetFrame_Loaded closes the window when it is
        /// null or empty.
        /// </summary>
        private string _uri;
        /// <summary>
        /// Cursor position relative to the window's top-left corner when a drag starts. OnMouseMove
        /// moves the window so the cursor stays at this offset.
        /// </summary>
        private System.Windows.Point mouseOffset;
        /// <summary>
        /// Set by Window_MouseDown and cleared by Window_MouseUp. OnMouseMove moves the window only
        /// while this is true and the left button is down.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Builds _uri from navigateAndParam: the route name goes into the URL fragment, and
        /// Param's keys or properties go into a query string placed after that fragment.
        /// </summary>
        public BlankSetFrame(NavigateAndParam navigateAndParam)
        {
            InitializeComponent();

            // Only this product channel gets a URL. For any other channel _uri stays null and the
            // window closes itself once it has loaded.
            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                UriBuilder PageUriBuilder = new UriBuilder(FileHelper.GetSydaVikWebLocalUrl());
                // The route goes into the fragment, so for BlankSetFrameRoute.task the page's
                // router sees "#/task".
                PageUriBuilder.Fragment = "/"+navigateAndParam.NavigationAddress.ToString();
                // A separate empty UriBuilder is used only to collect and format the query. Its
                // output is appended after the fragment rather than placed before it.
                UriBuilder QueryUriBuilder = new UriBuilder();
                // Parsing an empty query gives an empty collection. Its ToString URL-encodes keys
                // and values and joins the pairs with '&'.
                NameValueCollection queryParams = HttpUtility.ParseQueryString(QueryUriBuilder.Query);
                if (navigateAndParam.Param != null)
                {
                    // Dictionary params, which SydaVikNotificationHandler passes, are copied key
                    // by key. Their values are System.Text.Json JsonElements, and ToString on
                    // those gives the plain text: a string "abc" becomes abc and a number 5
                    // becomes 5.
                    if (navigateAndParam.Param is IDictionary<string, object> paramParamsDictionary)
                    {
                        foreach (var pair in paramParamsDictionary)
                        {
                            queryParams[pair.Key] = pair.Value?.ToString();
                        }
                    }
                    else if (JToken.FromObject(navigateAndParam.Param) is JObject paramObject)
                    {
                        // Any other object, such as the anonymous types from the static Open*
                        // helpers, is converted to a JObject so that its property names become
                        // query keys. A Param that does not serialize to a JSON object, such as a
                        // bare string or number, adds no parameters.
                        foreach (var prop in paramObject.Properties())
                        {
                            // A JSON null is stored as a null value in the collection. Nested
                            // objects or arrays are written out as their JSON text.
                            queryParams[prop.Name] = prop.Value.Type == JTokenType.Null ? null : prop.Value.ToString();
                        }
                    }
                }
                // Assigning the formatted collection back to Query makes UriBuilder add the
                // leading '?' that the next line relies on. An empty collection leaves Query
                // empty.
                QueryUriBuilder.Query = queryParams.ToString();
                // Worked example: route task with Param new { nav_front_task_id = 7 } gives Query
                // "?nav_front_task_id=7", so _uri ends with "#/task?nav_front_task_id=7". With no
                // Param nothing follows the fragment.
                _uri = PageUriBuilder.Uri.ToString()+ QueryUriBuilder.Query.ToString();
            }

            // Navigation and event subscription wait for Loaded, and Closed pairs with it to drop
            // the handlers.
            this.Loaded += BlankSetFrame_Loaded;
            this.Closed += BlankSetFrame_Closed;
            WindowHelper.BringToFront(this);
        }

        /// <summary>
        /// Serializes {"command": cmd} and posts it on the calling thread. Any failure is logged
        /// instead of thrown.
        /// </summary>
        private void SendMessaegToWebView(string cmd)
        {
            try
            {
                var responseData = new
                {
                    command = cmd
                };
                string json = System.Text.Json.JsonSerializer.Serialize(responseData);
                WebView.PostWebMessage(json);
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "向web发送登录消息失败");
            }
        }

        /// <summary>
        /// Handles LogInEvent by sending {"command":"login"}. The post is queued on the application
        /// dispatcher, so it runs on the UI thread that owns the web control, whichever thread
        /// published the event.
        /// </summary>
        private void OnLogin()
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(()=>
                {
                    string message = System.Text.Json.JsonSerializer.Serialize(new { command = "login" });
                    WebView.PostWebMessage(message);
                });
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "向web发送登录消息失败");
            }
        }

        /// <summary>
        /// Sends {"command":"logout"} the same way as OnLogin. The msg argument is not put into the
        /// message.
        /// </summary>
        private void OnLogout(string msg)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    string message = System.Text.Json.JsonSerializer.Serialize(new { command = "logout" });
                    WebView.PostWebMessage(message);
                });
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "向web发送登录消息失败");
            }
        }

        /// <summary>
        /// Without a URL there is nothing to show, so the window closes before any subscription is
        /// made. The unsubscriptions in Closed then find nothing to remove.
        /// </summary>
        private void BlankSetFrame_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                Close();
                return;
            }
            WebView.Source = _uri;
            // Handlers subscribed without a ThreadOption run on the publisher's thread, which is
            // Prism's default. That is why they queue their posts on the Dispatcher themselves.
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Subscribe(OnLogin);
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Subscribe(OnLogout);
            // The close and drag events ask Prism for the UI thread, because their handlers act on
            // the window directly rather than posting through the Dispatcher.
            Global.Container.Resolve<IEventAggregator>().GetEvent<CloseBlankSetFrameEvent>().Subscribe(CloseWindow, ThreadOption.UIThread);
            Global.Container.Resolve<IEventAggregator>().GetEvent<MouseDownBlankSetFrameEvent>().Subscribe(MouseDownBlankSetFrameWindow, ThreadOption.UIThread);
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Subscribe(JumpRoute);
            Global.Container.Resolve<IEventAggregator>().GetEvent<GlobalImPushEvent>().Subscribe(SyncImMessgae);
            Global.Container.Resolve<IEventAggregator>().GetEvent<AppRunModeChangedEvent>().Subscribe(OnAppRunModeChanged);
            Global.Container.Resolve<IEventAggregator>().GetEvent<CMDToUGCWebEvent>().Subscribe(NotifyCharacterSquare);
            Global.Container.Resolve<IEventAggregator>()?
                            .GetEvent<RefreshCharacterStoryEvent>()
                            .Subscribe(RefreshCharacterStory);
            Global.Container.Resolve<IEventAggregator>()?
                  .GetEvent<ReciveMedalMsgEvent>()?
                  .Subscribe(RefreshArchiveForMedal);
            Global.Container.Resolve<IEventAggregator>()?
                  .GetEvent<RefreshTaskList>()
                  .Subscribe(RefreshArchiveForTask);
            Global.Container.Resolve<IEventAggregator>()?
                 .GetEvent<GameCvEvent>()
                 .Subscribe(OnGameCvEvent);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ActivityPrograssEvent>()
                             .Subscribe(ActivityPrograss);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CoinChangedEvent>()
                             .Subscribe(CoinChanegeNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<DiamondChangedEvent>()
                             .Subscribe(DiamondChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ElectricityChangedEvent>()
                             .Subscribe(ElectricityChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<IntimacyInfoChangedEvent>()
                             .Subscribe(IntimacyInfoChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterAvatarPhotoChangedEvent>()
                             .Subscribe(CurrentCharaterAvatarPhotoChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterNameChangedEvent>()
                             .Subscribe(CurrentCharaterNameChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<VoiceOpenSetChange>()
                             .Subscribe(VoiceOpenSetChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ScreenshotSetChange>()
                             .Subscribe(ScreenshotSetChangedNotify);
        }
        /// <summary>
        /// Reads a notification shaped like {"route_name": ..., "param": {...}} and opens the
        /// matching page. Parse and routing errors raised inside the try are logged together with
        /// the raw input.
        /// </summary>
        public static void SydaVikNotificationHandler(string tagertValue) {
            try
            {
                // Param is declared as object, so System.Text.Json fills it with a JsonElement.
                // The code below therefore serializes it back to text before parsing it again with
                // Json.NET.
                TagertValueInfo tagertValueInfo = System.Text.Json.JsonSerializer.Deserialize<TagertValueInfo>(tagertValue);
                if(tagertValueInfo == null)
                {
                    // The JSON literal null deserializes to a null object. This is turned into an
                    // exception so that the catch logs it with the input.
                    throw new Exception("数据格式异常");
                }
                // A story line request opens the story window only when param has a "url" key. The
                // "questOperationVersion" key is optional and becomes null when it is absent.
                if (tagertValueInfo.RoutName == "story_line_page")
                {
                    // If param is absent, its text is "null" and JObject.Parse throws; the catch
                    // below logs that.
                    dynamic param = JObject.Parse(System.Text.Json.JsonSerializer.Serialize(tagertValueInfo.Param));
                    if (param.TryGetValue("url", out JToken urlToken))
                    {
                        param.TryGetValue("questOperationVersion", out JToken questOperationVersionToken);
                        // The dialog is created on the UI thread through the application
                        // dispatcher, because this static method runs on whatever thread called
                        // it.
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {

                            ModalDialogManager.ShowDialog(DialogType.StoryLineWindow, new ColdStartViewModel.StoryOpenInfo
                            {
                                Url = urlToken.ToString(),
                                from = "SydaVikActivityWindow",
                                QuestOperationVersion = questOperationVersionToken?.ToString()
                            });
                        });
                    }
                }


                // A route name that matches a BlankSetFrameRoute member goes to the frame. The
                // match is case-sensitive, and Enum.TryParse also accepts a numeric string.
                // Unknown names do nothing. This check runs even after the story line branch above
                // has handled the notification.
                if (System.Enum.TryParse(tagertValueInfo.RoutName, out BlankSetFrameRoute route))
                {       
                    string paramStr = System.Text.Json.JsonSerializer.Serialize(tagertValueInfo.Param);
                    // The same param text feeds both outcomes. A Dictionary whose values are
                    // JsonElements goes to a new window's constructor, and a JObject goes to an
                    // open window's JumpRoute.
                    Dictionary<string, object>? paramDict = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(paramStr);
                    // When a frame is already open, the route change is published so that window's
                    // JumpRoute tells its page to navigate, and no second frame is opened. If
                    // param was absent, JObject.Parse("null") throws here and the catch logs it.
                    if (Global.Container?.Resolve<ShellModule>()?.IsNonModalWndOpened(DialogType.BlankSetFrame) == true)
                    {
                       Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam() 
                       {
                           NavigationAddress= route,
                           Param = JObject.Parse(paramStr)
                       });
                    }
                    else
                    {                  
                        // Otherwise a new frame is shown on the UI thread and builds its URL from
                        // the dictionary. If param was absent, paramDict is null and the URL gets
                        // no query.
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
                            {
                                NavigationAddress=route,
                                Param= paramDict
                            });
                        });                         
                    }

                }
            }
            catch(Exception ex)
            {
                LogUtil.LogError(ex, "弹窗解析 Error："+tagertValue);
            }
        }
        /// <summary>
        /// Like the other static Open* helpers, this uses one route and Param twice. It first
        /// publishes BlankSetFrameJumpRouteEvent, which any loaded frame receives in JumpRoute. It
        /// then passes the same values to ModalDialogManager.ShowDialog, and this class's
        /// constructor turns that type into a start URL. A null openUGCDetailInfo is allowed here
        /// and sends null id and figure_id.
        /// </summary>
        public static void OpenCharacterPage(OPenUGCDetailInfo openUGCDetailInfo) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.character_square,
                Param = new { id = openUGCDetailInfo?.id, figure_id = openUGCDetailInfo?.figure_id, FromSource = "client" }
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.character_square,
                Param = new { id = openUGCDetailInfo?.id, figure_id = openUGCDetailInfo?.figure_id, FromSource = "client" }

            });

        }
        /// <summary>
        /// Uses the same publish-then-show order for the character detail route. openUGCDetailInfo
        /// must not be null, because both of its fields are read directly.
        /// </summary>
        public static void OpenCharacterDetail(OPenUGCDetailInfo openUGCDetailInfo) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.character_detail,
                Param = new { id = openUGCDetailInfo.id, figure_id = openUGCDetailInfo.figure_id }
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                 NavigationAddress = BlankSetFrameRoute.character_detail,
                 Param = new { id = openUGCDetailInfo.id, figure_id = openUGCDetailInfo.figure_id }
            });
        }
        /// <summary>
        /// Chat takes no Param, so the page URL ends at "#/chat" and the jump message carries
        /// params as null.
        /// </summary>
        public static void OpenChatPage() {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.chat
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.chat
            });
        }
        /// <summary>
        /// taskid may be null. The anonymous object then carries nav_front_task_id as null, and the
        /// constructor stores that as a null query value.
        /// </summary>
        public static void OpenTask(int? taskid) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.task,
                Param = new { nav_front_task_id = taskid }
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.task,
                Param = new { nav_front_task_id = taskid }
            });
        }
        /// <summary>
        /// Opens the main story card list. A null mainStoryId is passed through as null.
        /// </summary>
        public static void OpenMainStory(int? mainStoryId) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.mainstorycardlist,
                Param = new { main_story_id = mainStoryId }
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.mainstorycardlist,
                Param = new { main_story_id = mainStoryId }
            });
        }
        /// <summary>
        /// Opens the activity story card list with activity_story_id, using the same
        /// publish-then-show order.
        /// </summary>
        public static void OpemActivityStory(int? activityStoryId) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.activitycardlist,
                Param = new { activity_story_id = activityStoryId }

            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.activitycardlist,
                Param = new { activity_story_id = activityStoryId }
            });
        }
        /// <summary>
        /// Opens the settings route with no parameters.
        /// </summary>
        public static void OpenSetting() {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.setting

            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.setting

            });
        }
        /// <summary>
        /// item_id is passed as given. FromSource is the fixed string "client", as in
        /// OpenCharacterPage.
        /// </summary>
        public static void OpenPropPage(string ItemId) {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.prop,
                Param = new { item_id = ItemId, FromSource = "client" }

            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.prop,
                Param = new { item_id = ItemId, FromSource = "client" }

            });
        }
        /// <summary>
        /// commonStringAndInt must not be null, because its from and value fields are read directly
        /// to become the page parameters.
        /// </summary>
        public static void OpenActivityPage(CommonStringAndInt commonStringAndInt) {


            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.activity,
                Param = new
                {
                    from = commonStringAndInt.from,
                    value = commonStringAndInt.value
                }
            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.activity,
                Param = new
                {
                    from = commonStringAndInt.from,
                    value = commonStringAndInt.value
                }
            });
        }

        /// <summary>
        /// Opens the collection_illustrated_book route with no parameters.
        /// </summary>
        public static void OpenMedalPage() {
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Publish(new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.collection_illustrated_book,

            });
            ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam()
            {
                NavigationAddress = BlankSetFrameRoute.collection_illustrated_book,

            });
        }
        /// <summary>
        /// 执行跳转功能
        /// </summary>
        /// <param name="jumpAddress"></param>
        private void JumpRoute(NavigateAndParam jumpAddress)
        {
            // Builds {"command":"jump_route","value":{"route":"/<route>","params":<Param>}}. For
            // OpenTask(7) that is route "/task" and params {"nav_front_task_id":7}. The route uses
            // the same "/name" form that the constructor puts in the fragment.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "jump_route";
                jsonObject["value"] = JToken.FromObject(new Dictionary<string, object>
                {
                    { "route", "/"+ jumpAddress.NavigationAddress.ToString() },
                    { "params", jumpAddress.Param }
                });

                // The message is built on the publisher's thread and posted on this window's
                // Dispatcher, because the web control belongs to the UI thread. A post failure is
                // logged, not thrown.
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// 同步消息
        /// </summary>
        /// <param name="globalImMessage"></param>
        private void SyncImMessgae(GlobalImPushMessage globalImMessage)
        {
            // Forwards an IM push under the im_push command, with its message and IsHistory flag.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "im_push";
                jsonObject["value"] = JToken.FromObject(new { message=globalImMessage.Message, IsHistory= globalImMessage.IsHistory});

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// The value is read from Global.RunModel when the event arrives. Interactive maps to
        /// "interactive" and any other mode maps to "background".
        /// </summary>
        private void OnAppRunModeChanged(RunMode mode)
        {
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "brinoro_runmode_changed";
                jsonObject["value"] = Global.RunModel == RunMode.Interactive ? "interactive" : "background";

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Posts cmd unchanged, so whoever publishes CMDToUGCWebEvent must supply the complete
        /// message text.
        /// </summary>
        private void NotifyCharacterSquare(string cmd)
        {
            if (WebView != null) {
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(cmd);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }

        }
        /// <summary>
        /// 刷新角色成就
        /// </summary>
        private void RefreshCharacterStory()
        {
            // Sends a bare refresh_character_story command with no value field.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "refresh_character_story";
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 刷新奖章
        /// </summary>
        private void RefreshArchiveForMedal(MedalMsgInfo info)
        {
            // The value marks the archive entry as type "Medal" and carries the medal's TypeId as
            // id.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "refresh_archive";
                jsonObject["value"] = new JObject
                {
                    ["type"] = "Medal",
                    ["id"] = info.TypeId
                };
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Newtonsoft.Json.Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知戳一下
        /// </summary>
        /// <param name="msg"></param>
        private void OnGameCvEvent(string msg)
        {
            // Wraps the incoming text as value.message under the game_cv_event command.
            if (WebView != null)
            {
                JObject json = new JObject();
                json["command"] = "game_cv_event";
                json["value"] = new JObject
                {
                    ["message"] = msg
                };

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(json.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// Sends two messages: first a bare refresh_archive, then refresh_list with the task's type
        /// and id. Both are queued on the same Dispatcher at the same priority, so the page
        /// receives them in that order.
        /// </summary>
        private void RefreshArchiveForTask(NotifityTaskInfo info)
        {
            if (WebView != null)
            {
                JObject jsonObject1 = new JObject();
                jsonObject1["command"] = "refresh_archive";

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject1.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
                //refresh_list
            }
            if (WebView != null)
            {
                JObject jsonObject2 = new JObject();
                jsonObject2["command"] = "refresh_list";
                jsonObject2["value"] = new JObject
                {
                    ["task_type"] = info.TaskType,
                    ["task_id"] = info.TaskId
                };

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject2.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 每次活动进度发生变化调用活动模块保存的进度
        /// </summary>
        /// <param name="activityId"></param>
        private void ActivityPrograss(int activityId)
        {
            // Passes the changed activity's id as value.activityId under refresh_activity_show.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "refresh_activity_show";

                jsonObject["value"] = new JObject
                {
                    ["activityId"] = activityId
                };

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页和对话框金币变更
        /// </summary>
        private void CoinChanegeNotify()
        {
            // Global.Coins is read here, before the post is queued, so the page gets the amount as
            // it was when the event was handled.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "coin_change";
                jsonObject["value"] = Global.Coins;

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页和对话框钻石变更
        /// </summary>
        private void DiamondChangedNotify()
        {
            // Works like the coin notice, but sends Global.Diamonds under the command name
            // diamon_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "diamon_change";
                jsonObject["value"] = Global.Diamonds;

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页和对话框电力值变更
        /// </summary>
        private void ElectricityChangedNotify()
        {
            // Sends Global.Electricity as it reads when the event is handled, under
            // electricity_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "electricity_change";
                jsonObject["value"] = Global.Electricity;

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页好感度等级变更
        /// </summary>
        /// <param name="obj"></param>
        private void IntimacyInfoChangedNotify(int obj)
        {
            // The int argument is not used. The whole Global.IntimavyInfo object is converted with
            // JToken.FromObject and sent as the value.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "intimacy_info_change";
                jsonObject["value"] = JToken.FromObject(Global.IntimavyInfo);

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页形象照变更
        /// </summary>
        private void CurrentCharaterAvatarPhotoChangedNotify()
        {
            // Sends the current Global.CurrentCharaterAvatarPhoto, converted to a JSON token,
            // under current_charater_avatar_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "current_charater_avatar_change";
                jsonObject["value"] = JToken.FromObject(Global.CurrentCharaterAvatarPhoto);

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 通知角色页形象名称变更
        /// </summary>
        private void CurrentCharaterNameChangedNotify()
        {
            // Sends the current Global.CurrentCharaterName, converted to a JSON token, under
            // current_charater_name_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "current_charater_name_change";
                jsonObject["value"] = JToken.FromObject(Global.CurrentCharaterName);

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// CV聊天声音开关控制变更通知个性化设置页
        /// </summary>
        /// <param name="arg"></param>
        private void VoiceOpenSetChangedNotify(VoiceOpenSetChangeArg arg)
        {
            // Forwards arg.Value, converted to a JSON token, under set_voice_switch_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "set_voice_switch_change";
                jsonObject["value"] = JToken.FromObject(arg.Value);

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// 截图开关控制变更
        /// </summary>
        /// <param name="arg"></param>
        private void ScreenshotSetChangedNotify(ScreenshotSetChangeArg arg)
        {
            // Forwards arg.Value, converted to a JSON token, under set_screenshot_switch_change.
            if (WebView != null)
            {
                JObject jsonObject = new JObject();
                jsonObject["command"] = "set_screenshot_switch_change";
                jsonObject["value"] = JToken.FromObject(arg.Value);

                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        WebView.PostWebMessage(jsonObject.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex, "Report Message To BlankSetFrame Page Error:" + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// 鼠标按下模拟拖动窗口事件
        /// </summary>
        private void MouseDownBlankSetFrameWindow()
        {
            // Starts a drag requested through MouseDownBlankSetFrameEvent rather than by a real
            // click. Passing null as the event args makes Window_MouseDown read the cursor
            // position itself.
            Window_MouseDown(WebView, null);
        }

        #region 窗口移动
        //鼠标按下模拟拖动窗口
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Real clicks on text blocks, buttons, toggle buttons, content presenters, item
            // controls or text runs are left to those elements and do not start a drag.
            if (e != null)
            {
                if (e.Source is System.Windows.Controls.TextBlock || e.Source is System.Windows.Controls.Button ||
           e.Source is System.Windows.Controls.Primitives.ToggleButton ||
           e.Source is System.Windows.Controls.ContentPresenter ||
           e.Source is System.Windows.Controls.ItemsControl ||
           e.Source is System.Windows.Documents.Run)
                {
                    return;
                }
            }

            // A null e counts as a left press, so the synthetic call from
            // MouseDownBlankSetFrameWindow always starts a drag.
            if (e == null || e.ChangedButton == MouseButton.Left)
            {
                // Capturing the mouse keeps move and up events coming to this window even when a
                // fast drag carries the cursor outside it.
                this.CaptureMouse();
                isDragging = true;
                if (e == null)
                {
                    // 获取系统鼠标当前位置
                    System.Windows.Point mousePosition = WindowHelper.GetMousePosition();
                    // 减去父窗口的左上角窗口值得到鼠标在父窗口里面的相对位
                    mouseOffset = this.PointFromScreen(mousePosition);
                }
                else
                {
                    // For a real click, the position relative to this window comes straight from
                    // the event.
                    mouseOffset = e.GetPosition(this);
                }
            }
        }

        /// <summary>
        /// Ends the drag only when the left button is released, and releases the capture taken in
        /// Window_MouseDown.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Released)
            {
                this.ReleaseMouseCapture();
                isDragging = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves the window only while a drag is active and the left button is still down.
            // After a synthetic start with the button already up, nothing moves.
            if (e.LeftButton == MouseButtonState.Pressed && isDragging)
            {
                // 根据鼠标的位置和偏移值来计算窗口的位置
                System.Windows.Point mousePosition = e.GetPosition(this);
                // Worked example: with mouseOffset (100, 20) and the cursor now at (130, 25)
                // relative to the window, the window moves 30 right and 5 down. That puts the
                // cursor back at (100, 20) relative to the window.
                double newX = this.Left + (mousePosition.X - mouseOffset.X);
                double newY = this.Top + (mousePosition.Y - mouseOffset.Y);

                this.Left = newX;
                this.Top = newY;
            }
            // The base call keeps WPF's default handling of this mouse move.
            base.OnMouseMove(e);
        }
        #endregion
        /// <summary>
        /// Runs on the UI thread through CloseBlankSetFrameEvent. The web control is disposed
        /// first, and then Close raises Closed, which removes the event handlers.
        /// </summary>
        private void CloseWindow()
        {
            if (WebView != null)
            {
                WebView.Dispose();
            }
            Close();

        }
        /// <summary>
        /// DragMove throws unless the left button is pressed, so the button state is checked first.
        /// </summary>
        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Removes this frame's Prism handlers so that a closed window stops receiving events.
        /// </summary>
        private void BlankSetFrame_Closed(object sender, EventArgs e)
        {
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogInEvent>().Unsubscribe(OnLogin);
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Unsubscribe(OnLogout);
            Global.Container.Resolve<IEventAggregator>().GetEvent<CloseBlankSetFrameEvent>().Unsubscribe(CloseWindow);
            Global.Container.Resolve<IEventAggregator>().GetEvent<MouseDownBlankSetFrameEvent>().Unsubscribe(MouseDownBlankSetFrameWindow);
            Global.Container.Resolve<IEventAggregator>().GetEvent<BlankSetFrameJumpRouteEvent>().Unsubscribe(JumpRoute);
            Global.Container.Resolve<IEventAggregator>().GetEvent<GlobalImPushEvent>().Unsubscribe(SyncImMessgae);
            Global.Container.Resolve<IEventAggregator>().GetEvent<CMDToUGCWebEvent>().Unsubscribe(NotifyCharacterSquare);
            Global.Container.Resolve<IEventAggregator>()?
                            .GetEvent<RefreshCharacterStoryEvent>()
                            .Unsubscribe(RefreshCharacterStory);
            Global.Container.Resolve<IEventAggregator>()?
                  .GetEvent<ReciveMedalMsgEvent>()?
                  .Unsubscribe(RefreshArchiveForMedal);
            Global.Container.Resolve<IEventAggregator>()?
                  .GetEvent<RefreshTaskList>()
                  .Unsubscribe(RefreshArchiveForTask);
            Global.Container.Resolve<IEventAggregator>()?
                 .GetEvent<GameCvEvent>()
                 .Unsubscribe(OnGameCvEvent);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ActivityPrograssEvent>()
                             .Unsubscribe(ActivityPrograss);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CoinChangedEvent>()
                             .Unsubscribe(CoinChanegeNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<DiamondChangedEvent>()
                             .Unsubscribe(DiamondChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ElectricityChangedEvent>()
                             .Unsubscribe(ElectricityChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<IntimacyInfoChangedEvent>()
                             .Unsubscribe(IntimacyInfoChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterAvatarPhotoChangedEvent>()
                             .Unsubscribe(CurrentCharaterAvatarPhotoChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterNameChangedEvent>()
                             .Unsubscribe(CurrentCharaterNameChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<VoiceOpenSetChange>()
                             .Unsubscribe(VoiceOpenSetChangedNotify);
            Global.Container.Resolve<IEventAggregator>()?.GetEvent<ScreenshotSetChange>()
                             .Unsubscribe(ScreenshotSetChangedNotify);
            // In background run mode, closing this frame also exits the whole application through
            // AppController.AppExit.
            if (Global.RunModel == RunMode.Background)
            {
                PetDesktopApp.Helper.Login.AppController.AppExit("Xunyou取消唤醒状态下关闭角色广场页面");
            }
        }

        /// <summary>
        /// Shape of the notification JSON read by SydaVikNotificationHandler. The JsonPropertyName
        /// attributes come from System.Text.Json and map route_name and param onto these
        /// properties.
        /// </summary>
        public class TagertValueInfo
        {
            /// <summary>
            /// 路由名称
            /// </summary>
            [JsonPropertyName("route_name")]
            public string RoutName { get; set; }
            /// <summary>
            /// 路由参数
            /// </summary>
            [JsonPropertyName("param")]
            public object Param { get; set; }
        }
    }
}
