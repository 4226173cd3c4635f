/*
 * Exposes desktop features to web pages hosted in WebView2: page scripts call these public methods
 * by name and each call becomes native work. Most methods do one of three things: publish a Prism
 * event through the container's IEventAggregator so the subscribing view models react, run window
 * or dialog work through the WPF Dispatcher, or post analytics through VolcDataRequestManager or
 * DataReporter. Getters return plain strings or JSON text because only simple values cross into
 * script. Shared state sits in Global (token, user id, one-shot pay-succeed info, figure motion
 * table) and in the injected CharacterDetailViewModel.
 */
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business;
using PetDesktopApp.Domain.Business.CommonDisclosureMethod;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.InstallationLocation;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Helper.WebViewHelper;
using PetDesktopApp.Views;
using PetDesktopApp.Web;
using PetService.Http;
using PetDesktopApp.Views.Set;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PetService.Http.CheckVersion;
using PetDesktopApp.Helper.NotificationWindow;
using PetDesktopApp.ViewModels;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.Helper.Game;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using Prism.Events;
using System.Text.Json;
using PetDesktopApp.Helper.Extend;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.ViewModels.Activity;
using PetDesktopApp.Helper.Activity;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// AutoDual generates a class interface over the public members, inherited ones included, so
    /// renaming a public method or changing its parameters changes what page scripts can call.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]//is Must,and Can't be AutoDispatch.
    [ComVisible(true)]
    public class WebViewInterop : DisclosureMethod
    {
        /// <summary>
        /// Held from construction and read only by UserCharacter; when null, that call does
        /// nothing.
        /// </summary>
        CharacterDetailViewModel? vm { get; set; }

        public WebViewInterop(CharacterDetailViewModel vm)
        {
            this.vm = vm;
        }


        ///<summary>
        ///获取当前音量,用于语音播放
        /// </summary>
        public int GetVolume()
        {
            // Settings are re-read on every call, so a volume change in the desktop settings
            // reaches the page on its next request without any push.
            var config = ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig();
            // A muted switch wins over the stored level: with the switch off and Volume 80, the
            // page gets 0.
            if (!config.IsVolumeOpen)
            {
                return 0;
            }
            // Returned as stored, with no clamping or scaling here.
            return config.Volume;
        }
        ///<summary>
        ///获取用户token
        /// </summary>
        public string GetUserToken() => Global.Token;
        /// <summary>
        /// 获取公共header
        /// </summary>
        /// <returns>header</returns>
        public string GetHeader()
        {
            // The shared header dictionary gets two entries overwritten before it is returned, so
            // pages send the same base headers as native requests plus their own module tag and
            // user id.
            var res = AuthorizeManager.Instance.GetCommonHeader();
            res["module"] = "windows-web";
            res["user_id"] = Global.UserId.ToString() ?? "";
            // Serialized as one JSON object string, which the page parses back into header pairs.
            return JsonConvert.SerializeObject(res);

        }
        /// <summary>
        /// 获取火山数据上报公共属性
        /// </summary>
        /// <returns>公共属性</returns>
        public string GetVolcDataPublicProperty()
        {
            // Uses System.Text.Json while the sensor property getter below uses Newtonsoft. Each
            // serializer honours its own attribute set for property names, so renaming attributes
            // on either model changes the keys the page receives.
            return System.Text.Json.JsonSerializer.Serialize(VolcDataRequestManager.Instance.GetVolcDatePublicProperty());
        }

        /// <summary>
        /// Returns the predefined common sensor properties as JSON text so page-side events carry
        /// the same common fields as native ones.
        /// </summary>
        public string GetSensorDataPublicProperty()
        {
            return JsonConvert.SerializeObject(DataReporter.GetSensorPredefinedCommonProperties());
        }


        ///<summary>
        ///获取系统api服务地址
        /// </summary>
        public string GetApiServer()
        {

            // Builds the API base without doubling the slash: a base ending in "x/" gives "x/api",
            // and a base "x" gives "x/api".
            return Config.API_SERVER.EndsWith("/") == true ? Config.API_SERVER + "api" : Config.API_SERVER + "/api";
        }
        ///<summary>
        ///退出登录
        /// </summary>
        public void Logout(string msg)
        {

            // Only publishes the message; whichever view model subscribes to LogOutEvent performs
            // the actual logout.
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Publish(msg);

        }
        ///<summary>
        ///使用指定形象
        /// </summary>
        /// <param name="id">人物形象ID</param>
        /// <param name="jsonStr">已拥有状态数组</param>
        public async void UserCharacter(int id, string jsonStr)
        {
            // Called from script before a character view model may exist, so the early return
            // keeps the call from doing anything in that case.
            if (vm == null)
            {
                return;
            }
            // Passes the character id and the raw JSON array of owned states straight to the view
            // model, which parses and applies them.
            vm?.ApplyCharactor(id, jsonStr);
        }
        public void UpdateCoinsFormTaskWeb()
        {
            // The analytics post is made first, then CoinChangedEvent lets coin displays refresh
            // from the server; the event carries no amount.
            VolcDataRequestManager.Instance.Post(VolcEvents.TASK_NOTIFICATION_GETCOINS, new JObject() { ["From"] = "TaskWeb_click_get_button" });//领取任务奖励时web上报
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CoinChangedEvent>().Publish();
        }
        public void GetCoinsFormTaskWeb(int taskid)
        {
            // Forwards only the task id; the subscriber is responsible for claiming and crediting
            // the reward.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GetCoinFormTaskWeb>().Publish(taskid);
        }
        public void RewardTaskList(string taskIdList)
        {
            // The id list is forwarded as the page sent it, unparsed.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RewardTaskList>().Publish(taskIdList);
        }

        public void ClosePaymentDialog()
        {
            // Closing is left to the subscriber that owns the payment page.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ClosePaymentPage>().Publish();
        }

    

        /// <summary>
        /// The three global payment methods differ only in the event type they publish. The event
        /// type tells the subscriber whether the request came from the payment page, the activity
        /// mail or elsewhere, while Uri and from travel the same way.
        /// </summary>
        public void GlobalPaymentPageFromPayment(string Uri, string from)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GlobalPaymentOpenFromPaymentEvent>().Publish(new GlobalPaymentInfo() { Uri = Uri, from = from });
        }
        public void GlobalPaymentPageFromActivityEmail(string Uri, string from)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GlobalPaymentOpenFromActivityEmailEvent>().Publish(new GlobalPaymentInfo() { Uri = Uri, from = from });
        }
        public void GlobalPaymentPage(string Uri,string from)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<GlobalPaymentOpenEvent>().Publish(new GlobalPaymentInfo() { Uri= Uri, from= from });
        }

        /// <summary>
        /// Only the value is published, on NotShowReloadTopicDialogEvent, whatever key is passed.
        /// </summary>
        public void SaveToConfig(string key, string value)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<NotShowReloadTopicDialogEvent>().Publish(value);
        }

        public void SetLocalConfig(string key, string value)
        {
            try
            {
                // Writes go to the SysConfig object held by SetViewModel, while GetLocalConfig
                // reads through IConfigReaderProvider.
                var config = ContainerLocator.Container?.Resolve<SetViewModel>().SysConfig;
                var configType = config.GetType();
                // The key must match a public property name exactly; GetProperty is case-sensitive
                // by default. An unknown or read-only key is silently ignored.
                var property = configType.GetProperty(key);
                if (property != null && property.CanWrite)
                {
                    // The string is converted to the property's type, for example "false" becomes
                    // false for a bool property and "35" becomes 35 for an int. A value that does
                    // not parse throws and ends up in the catch below, leaving both the object and
                    // the saved file unchanged.
                    var convertedValue = Convert.ChangeType(value, property.PropertyType);
                    property.SetValue(config, convertedValue);
                    // Persists the original string under the same key, only after the in-memory
                    // property was set.
                    PetClient.Helper.ConfigManager.Save(key, value);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "SetLocalConfig error");
            }
        }

        public string GetLocalConfig(string key)
        {
            try
            {
                // Reads through the config reader rather than SetViewModel, so this reflects what
                // that provider returns.
                var config = ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig();
                var property = config.GetType().GetProperty(key);
                if (property != null && property.CanRead)
                {
                    // Values come back as ToString text, so a bool reads "True" or "False" and a
                    // null property reads as an empty string.
                    return property.GetValue(config)?.ToString() ?? string.Empty;
                }
                // An unknown key, a null value and a failure all yield an empty string, so the
                // page cannot tell them apart.
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "GetLocalConfig error");
                return string.Empty;
            }
        }

        public void WebLink(string link)
        {
            // Only absolute http or https links are handed to the system opener; relative links or
            // other schemes are just logged.
            if (Uri.TryCreate(link, UriKind.Absolute, out var linkUri)
                && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
            {
                HyperlinkHelper.OpenLink(link);
            }
            else
            {
                LogUtil.LogError($"WebLink unsupported link: {link}");
            }
            // Runs whether or not the link was opened. The match is a plain case-sensitive
            // substring test, so any link containing "terms" or "privacy" qualifies.
            if(link.Contains("terms")||link.Contains("privacy"))
            {
                
                // Key state is read on the UI thread through the dispatcher, and the call blocks
                // until that check finishes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                    var isAlt = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
                    // Dev tools open only when a Ctrl key and an Alt key are both held at the
                    // moment of the click.
                    if (isCtrl & isAlt)
                    {
                        WebviewHelperBase.ShowAllDevTools();
                    }
                    return;

                });
            }
            
        }
       
        public enum NotFoundType
        {
            ThereIsNoBootPath,
            ThereAreNoDownloads,
            OpenError,
            NoRegeditPath
        }
        public void WebError(int code, string e)
        {
            // Only code 410 is acted on, logging the user out with the page's message; every other
            // code is ignored.
            if (code == (int)Web.WebHttpCode.Code_410)
                Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Publish(e);
        }
        public void jumpSetPanel(string panelName)
        {
            // Invoke waits until the dialog call on the UI thread returns before control goes back
            // to the page.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.Set, panelName);
                return;

            });
        }
        public void topUp(string from)
        {
            // The from string is forwarded so the shop payment page knows where the top-up began.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ShopOpenPaymentPage>().Publish(from);
        }

        public void WebHtmlVideo(string message)
        {

            // BeginInvoke only queues the work, so the page call returns at once and parse errors
            // are logged rather than reported back.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The message is parsed twice: the outer response, then its Ext.ExtJson
                    // string, which holds a second JSON document. Only the first Link_Content
                    // entry is considered. A missing Ext or malformed JSON throws inside the try
                    // and is only logged.
                    var volcMessage = JsonSerializer.Deserialize<VolcMessageResponse>(message);
                    var firstContent = JsonSerializer.Deserialize<VolcMessageResponse.VolcMessage>(volcMessage.Ext.ExtJson)
                        .Link_Content?.FirstOrDefault();

                    // Any type other than "html_video" makes the call do nothing.
                    if (firstContent?.Type == "html_video")
                    {//如果是html_video，将原extra转化为本地类HtmlVideoExtraInfo
                        // The raw extra JSON is re-read into HtmlVideoExtraInfo and filled with
                        // the title and message client id. The player then has everything in one
                        // object, and the content entry now holds that typed object instead of the
                        // raw element.
                        dynamic dynamicObj = JsonSerializer.Deserialize<VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo>(firstContent.Extra.GetRawText());
                        dynamicObj.Title = firstContent.Title;
                        dynamicObj.MessageClientId = volcMessage.Ext?.MessageClientId;
                        firstContent.Extra = dynamicObj;
                        Views.GameAssistant.VideoPlayer.Show(Views.GameAssistant.GameAssistantTriggerType.IM,
                            firstContent.Url, dynamicObj);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "webHtmlVideo error");
                }
            }));
        }
       

        /// <summary>
        /// Same player as WebHtmlVideo but started with the Windows trigger type and a URL given
        /// directly, without a message wrapper.
        /// </summary>
        public void OpenInnerWebExplorer(string url,string extInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var extra = new VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo();
                    // Empty extInfo keeps the default extra object. JSON text "null" deserializes
                    // to null, and the ?? falls back to the same default.
                    if (!string.IsNullOrEmpty(extInfo))
                        extra = JsonSerializer.Deserialize<VolcMessageResponse.VolcMessage.HtmlVideoExtraInfo>(extInfo) ?? extra;
                    Views.GameAssistant.VideoPlayer.Show(Views.GameAssistant.GameAssistantTriggerType.Windows, url, extra, null);
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "OpenInnerWebExplorer失败,"+extInfo);
                }
            }));
        }
        public void TemporaryPropUse()
        {
            // Queues a motion command for the Live2D page, then plays a random clip from the voice
            // group keyed "event_YH".
            Live2DWebCmdManager.Instance.Push(new Live2DWebCmd { MotionCmd = "play_svgas" });
            VoiceManager.RandomPlayVoice("event_YH");
        }
        public void ShowUpgradeWindow()
        {
            try
            {
                // The prompt is shown on the calling thread; nothing else happens unless the user
                // picks OK.
                if (DialogMessageBox.Show(Language.the_current_version_is_too_low_you_need_to_upgrade_to_the_latest_version_to_use_it_normally, "", MessageBoxButton.OKCancel, 350, true) == MessageBoxResult.OK)
                {
                    // The version request runs on the thread pool so the caller is not held while
                    // it waits. Exceptions thrown inside this task are not caught by the
                    // surrounding try.
                    Task.Run(async () =>
                    {
                        var res = await CheckVersionRequest.GetClientVersion();
                        // A non-zero error code only logs; the user sees no upgrade dialog in that
                        // case.
                        if (res.ErrorCode != 0)
                        {
                            LogUtil.LogError($"检测版本失败:{res.ErrorCode},{res.ErrorMessage}");
                        }
                        else
                        {
                            //上报
                            VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_PAGE_LOAD, new JObject() { ["mode"] = "User_Click_Action", ["Version"] = res.Data.Version, ["IsForceInstall"] = res.Data.IsForceInstall });
                            // The dialog has to be created on the UI thread, so the result is
                            // handed back through Invoke together with the version data.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ModalDialogManager.ShowDialog(DialogType.UpgradeNormal, res.Data);
                                return;
                            });
                        }

                    });
                }

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "Show Error DialogWindow Error :");
            }
        }

        public void OpenGame(int gameid, string regeditList)
        {
            // Runs fire-and-forget on the thread pool: the "begin" analytics post is sent before
            // the launch attempt, and the page gets no result.
            Task.Run(() =>
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_OPEN, new JObject() { ["status"] = "begin", ["gameid"] = gameid, ["regeditList"] = regeditList });
                // The registry list string is passed through exactly as received from the page.
                GameStart.OpenGameStart(gameid, regeditList);
            });
        }

        public void UpdateLocalFile(int gameid)
        {
            // Only the game id is sent; the subscriber opens the installation location popup.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenInstallationLocationPopup>().Publish(gameid);
        }
        public void OpenNewCharacterPopup(string newcharacterinfo)
        {
            //打开新形象弹窗
            VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_INFO_RECEIVE, new JObject() { ["info"] = newcharacterinfo });
            // The same raw info string goes to both the analytics post and the popup event.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<OpenNewCharacterPopup>().Publish(newcharacterinfo);
        }

        public void IMForgetPasswordCmd()
        {//页面web命令：IM找回密码页面激活
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<IMForgetPassword>().Publish();//发送web命令
        }
        public void IMVerifyPrivatePasswordSucceedCmd()
        {//页面web命令：IM验证扫码成功
            // Null-conditional access makes the call a no-op if the container or event cannot be
            // obtained.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ImVerifiedPrivacyPsdEvent>()?.Publish();//发送web命令
        }
        public void StopPlayAudio()
        {
            AudioManager.StopPlayingAudio();
        }


        ///<summary>
        ///【打开通行证】处理
        /// </summary>
        public void ActivityPass(string from,string characterId, string figureId, string backgroundId, string bubbleId,string ActivityId,string siteId)
        {
            // The close event goes out before the pass page opens, so the pages it closes are
            // dismissed first.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OPenPassToClose>()?.Publish();//关闭活动专题、邮箱

            // Every id arrives as a string and is copied as-is into PassOrganizeInfo.
            var passInfo = new PassOrganizeInfo()
            {
                From = from,
                CharacterId = characterId,
                FigureId = figureId,
                BackgroundId = backgroundId,
                BubbleId = bubbleId,
                ActivityId = ActivityId,
                SiteId = siteId,
            };
            
            // The pass page opens synchronously on the UI thread before any analytics are posted.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Views.Set.Set.OpenPassPage(passInfo);
            });


            // Source checks are substring tests in order. A from containing "mail_detail" reports
            // SiteEvent with siteId and returns, even if it also contains "activity". A from
            // containing neither opens the page with no analytics.
            if (from.Contains("mail_detail"))
            {//这种就是从通行证菜单单独打开的，来一个埋点
                VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new JObject() 
                { 
                    ["from"] = "Web",
                    ["event"] = "open_pass_page",
                    ["id"] = siteId,
                    ["resource_update_info"] = "通行证"
                });
                return;
            }
            if (from.Contains("activity"))
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.ActivityEvent, new JObject()
                {
                    ["from"] = "Web",
                    ["event"] = "open_pass_page",
                    ["id"] = ActivityId,
                    ["resource_update_info"] = "通行证"
                });
            }
        }

        /// <summary>
        /// 开通活动中奖直接打开支付页
        /// </summary>
        /// <param name="pay_package_id">开通周期时间Id</param>
        /// <param name="item_id">商品Id</param>
        /// <param name="item_type">其他类型ID</param>
        public void ActivityEmailOpenActivityPayment(int pay_package_id, int item_id, int item_type)
        {
            // The ints are turned into strings and the source is fixed to "ActivityEmail",
            // whatever page made the call.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenActivityPaymentEvent>()?.Publish(new ActivityInfo()
            {
                from = "ActivityEmail",
                pay_package_id = pay_package_id.ToString(),
                item_id = item_id.ToString(),
                item_type = item_type.ToString()
            });
        }

        /// <summary>
        /// 活动邮箱打开作品详情
        /// </summary>
        /// <param name="id">作品ID</param>
        public void ActivityEmailOPenUGCDetail(int id, int category)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // figure_id is left empty because this opens the work itself;
                // ActivitiEmailOpenFigureDetail below fills it.
                Views.Set.Set.OPenUGCDetail(new OPenUGCDetailInfo() { id= id.ToString(),figure_id = "",category = category.ToString()});
            });
        }

        /// <summary>
        /// 活动邮箱形象详情
        /// </summary>
        /// <param name="id">作品ID</param>
        /// <param name="figure_id">形象ID</param>
        /// <param name="category">资源类型</param>
        public void ActivitiEmailOpenFigureDetail(int id, int figure_id,int category)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Same detail page as the UGC call, but with a figure id, so the page can open on
                // that figure.
                Views.Set.Set.OPenUGCDetail(new OPenUGCDetailInfo() { id=id.ToString(),  figure_id = figure_id.ToString(), category = category.ToString() });
            });
        }

        /// <summary>
        /// 关闭活动处理
        /// </summary>
        public void ActivityPaymentClose()
        {
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaymentCloseEvent>()?.Publish();//发送消息给活动专题、邮箱显示
        }

        /// <summary>
        /// 活动邮箱打开游戏详情
        /// </summary>
        /// <param name="gameId">游戏ID</param>
        /// <param name="gameName">游戏名</param>
        public void ActivityEmailOPenGameDetail(int gameId, string gameName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The game id travels as a string next to the display name.
                Views.Set.Set.OPenGameDetail(new OPenGameDetailInfo() { gameId = gameId.ToString(), gameName = gameName});
            });
        }

        /// <summary>
        /// 活动邮箱打开道具
        /// </summary>
        /// <param name="itemid">道具ID</param>
        public void ActivityEmailOpenPropItem(int itemid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the item id is passed, converted to a string.
                Views.Set.Set.OpenItemDetail(itemid.ToString());
            });
        }

        public void ActivityEmailOpenGameItem(string from,string url, string questOperationVersion = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // questOperationVersion defaults to null when the page omits it and is passed
                // through unchanged.
                ModalDialogManager.ShowDialog(DialogType.StoryLineWindow, new ColdStartViewModel.StoryOpenInfo() {Url=url, from= from, QuestOperationVersion = questOperationVersion });
            });
        }

        /// <summary>
        /// 活动邮箱打开剧情
        /// </summary>
        /// <param name="storyid">剧情ID</param>
        public void ActivityEmailOpenStory(int storyid)
        {
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // Opens the story page as a task story, with the story id as text.
                Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo() {OpenStoryType = Global.OpenStoryType.TaskStory,OpenStoryInfo= storyid.ToString() });
            });
        }

        /// <summary>
        /// 打开会员中心
        /// </summary>
        /// <param name="from">从何页面跳转而来</param>
        public void OpenMembershipPage(string from,int id = 0)
        {
            // Called directly rather than through the dispatcher used by its sibling methods; id
            // defaults to 0.
            Views.Set.Set.OpenMembershipPage(new CommonStringAndInt() { from = from, value = id });
        }

        /// <summary>
        /// 获取活动开通成功信息
        /// </summary>
        /// <returns>开通成功活动信息</returns>
        public string GetActivityPaySucceedInfo()
        {
            // One-shot read: the first call returns the stored info and clears it, so a second
            // call returns an empty string until new info is stored.
            var res = Global.ActivityPaySucceedInfo;
            Global.ActivityPaySucceedInfo =string.Empty; //读取后置空
            return res;
        }

        public void OpenActivityStoryList()
        {
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // Opens the story page in activity-list mode, without a story id.
                Views.Set.Set.OpenTaskStoryPage(new OpenStoryPageInfo() { OpenStoryType = Global.OpenStoryType.ShowActivityStoryList });
            });
        }

        public void JumpToBackpack()
        {//跳转到背包面板
            // The close event is published before the Set dialog opens on the "backpack" panel.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenBackpackToClose>()?.Publish();//关闭消息和主面板
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "backpack");
                return;
            });

        }

        public void ClosePaySucceedWindow()
        {
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ClosePaySucceedWindow>()?.Publish();
        }

        public void OpenActivityEmail(int mailId, string from)
        {
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenActivityEmailEvent>()?.Publish(new OpenActivityEmailInfo() { EmailId = mailId.ToString(), From = from });
        }

        public void UpdateUnreadStatus()
        {
            ContainerLocator.Container?.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus();
        }

        public void GetGoodsInfo(string goodsinfo)
        {
            // The goods string is forwarded unparsed, and HaveOutstationGoods is always false from
            // this path.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenGetProps>()?.Publish(new PaySucceedInfo() { ItemInfo = goodsinfo, HaveOutstationGoods = false });
        }

        public void OpenActivityPromoteWnd(int? packageid)
        {
            // The analytics post happens before the event. A null packageid is written as a JSON
            // null value.
            VolcDataRequestManager.Instance.Post(VolcEvents.SiteEvent, new JObject()
            {
                ["from"] = "mail_detail",
                ["event"] = "open_get_limits_package",
                ["time_limits_package_id"] =packageid,
                ["resource_update_info"] = "显示礼包"
            });
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<OpenActivityPromoteEvent>()?.Publish(packageid);
        }

        public void SetPageOpenPayment(int pay_package_id, int item_id, int item_type,string from,bool isRenewal=false,bool isIncludeVip=false)
        {
            // Only four exact, case-sensitive sources are handled. Each publishes
            // SetPageOpenPaymentvent and posts OPEN_PASS_PAYMENT, and any other from does nothing.
            if (from == "PassPage")
            {
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<SetPageOpenPaymentvent>()?.Publish(new ActivityInfo()
                {
                    from = "PassPage",
                    pay_package_id = pay_package_id.ToString(),
                    item_id = item_id.ToString(),
                    item_type = item_type.ToString()
                });
                VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_PASS_PAYMENT, new JObject()
                {
                    ["from"] = from,
                    ["infoid"] = pay_package_id,
                    ["item_id"] = item_id,
                    ["item_type"] = item_type
                });
                return;
            }
            // ActivitySquare and MembershipPage also carry isRenewal and isIncludeVip. For
            // example, MembershipPage with 3, 7, 2, true, false publishes ids "3", "7", "2" with
            // is_renewal true. PassPage and PropPage ignore both flags.
            if (from == "ActivitySquare")
            {
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<SetPageOpenPaymentvent>()?.Publish(new ActivityInfo()
                {
                    from = "ActivitySquare",
                    pay_package_id = pay_package_id.ToString(),
                    item_id = item_id.ToString(),
                    item_type = item_type.ToString(),
                    is_renewal = isRenewal,
                    is_include_vip = isIncludeVip
                });
                VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_PASS_PAYMENT, new JObject()
                {
                    ["from"] = from,
                    ["infoid"] = pay_package_id,
                    ["item_id"] = item_id,
                    ["item_type"] = item_type,
                    ["is_renewal"] = isRenewal,
                    ["is_include_vip"] = isIncludeVip
                });
                return;
            }
            if(from== "PropPage")
            {
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<SetPageOpenPaymentvent>()?.Publish(new ActivityInfo()
                {
                    from = "PropPage",
                    pay_package_id = pay_package_id.ToString(),
                    item_id = item_id.ToString(),
                    item_type = item_type.ToString()
                });
                VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_PASS_PAYMENT, new JObject()
                {
                    ["from"] = from,
                    ["infoid"] = pay_package_id,
                    ["item_id"] = item_id,
                    ["item_type"] = item_type
                });
                return ;
            }
            if(from== "MembershipPage")
            {
                ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<SetPageOpenPaymentvent>()?.Publish(new ActivityInfo()
                {
                    from = "MembershipPage",
                    pay_package_id = pay_package_id.ToString(),
                    item_id = item_id.ToString(),
                    item_type = item_type.ToString(),
                    is_renewal = isRenewal,
                    is_include_vip = isIncludeVip
                });
                VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_PASS_PAYMENT, new JObject()
                {
                    ["from"] = from,
                    ["infoid"] = pay_package_id,
                    ["item_id"] = item_id,
                    ["item_type"] = item_type,
                    ["is_renewal"] = isRenewal,
                    ["is_include_vip"] = isIncludeVip
                });
                return ;
            }
            return;
        }

        public void OpenSteamPage(string url)
        {
            // Only URLs containing the checkout host are opened in the Steam overlay, followed by
            // closing the activity payment view; any other URL is ignored.
            if (url.Contains("checkout.steampowered.com"))
            {
                try
                {
                    Steamworks.SteamFriends.OpenWebOverlay(url);
                    ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<ActivityPaymentCloseEvent>()?.Publish();
                }
                catch (Exception e)
                {
                    // If the overlay call throws, the error is logged and the close event is not
                    // published.
                    LogUtil.LogError(e, "OpenSteamPage Error:");
                }
                return;
            }
            return;
        }

        #region 替身功能
        public void Receive(string code,string state)
        {
            // Forwards the code and state pair unchanged for the WXJumpRedirectEvent subscriber to
            // handle.
            Global.Container.Resolve<IEventAggregator>().GetEvent<WXJumpRedirectEvent>().Publish(new WXJumpRedirectInfo() { Code = code, State = state });
        }

        public void IMInitFailure()
        {//IM初始化失败
           
        }
        #endregion
        #region 活动

        /// <summary>
        /// 刷新活动界面
        /// </summary>
        public void RefreshActivityPage()
        {
            // The activity page refreshes itself when it receives the event; no data is passed.
            Global.Container.Resolve<IEventAggregator>().GetEvent<RefreshActivityPageEvent>().Publish();
        }

        /// <summary>
        /// 打开活动界面
        /// </summary>
        /// <param name="activityId">活动ID</param>
        /// <param name="from">打开来源</param>
        public void OpenActivityPage(int? activityId,string from)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A null activityId is passed through as the value, leaving the choice of activity
                // to the page.
                Views.Set.Set.OpenActivityPage(new CommonStringAndInt() {from= from,value= activityId });
            });
        }

        /// <summary>
        /// 取消某个活动通知
        /// </summary>
        /// <param name="activityId">活动Id</param>
        public void CancelShowActivityNotification(int activityId)
        {//活动页面点击进入后，后续会弹窗列表中不显示该活动
            // Runs on the thread pool, so the page call returns before the cancellation is
            // recorded.
            Task.Run(() =>
            {
                ActivityNotificationHelper.Instance.CancelShowActivityNotification(activityId);
            });
        }
        #endregion
        #region 换装系统接口
        public string getEquippedMotionsArray(long figureId,string motionName)
        {
            //返回一个形象已出战的动作数组
            List<int> arrayMotion = new List<int>();
            try
            {
                // Lookup is figure id first, then motion name. A missing figure, missing motion or
                // unset table leaves the list empty.
                if(Global.AllFigureMotions!=null&& Global.AllFigureMotions.TryGetValue(figureId,out Dictionary<string, List<int>> formdic))
                {
                    if(formdic!=null && formdic.TryGetValue(motionName,out List<int> motionarray))
                    {
                        arrayMotion = motionarray;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "getEquippedMotionsArray Error:");
            }
            // Builds the array text by hand: ids 3 and 5 give "[3, 5]", and no match gives "[]".
            return "["+ string.Join(", ", arrayMotion)+ "]";
        }

        public void setEquippedMotionsArray(string motionsInfo)
        {
            try
            {
                // Replaces the whole table rather than merging. Object keys such as "12" are read
                // as long figure ids, as in {"12":{"idle":[1,2]}}. Malformed JSON throws before
                // the assignment, so the previous table stays. Input "null" sets the table to
                // null, which the getter checks for.
                Global.AllFigureMotions = System.Text.Json.JsonSerializer.Deserialize(motionsInfo,typeof(Dictionary<long, Dictionary<string, List<int>>>)) as Dictionary<long, Dictionary<string, List<int>>>;
            }
            catch(Exception ex)
            {
                LogUtil.LogError(ex, "setEquippedMotionsArray Error:");
            }
        }



        #endregion

        #region 服务中心
        public string TrackEvent(string eventName, string jsonnProps)
        {
            try
            {
                var dic = new Dictionary<string, object?>();
                // Empty or whitespace props send the event with no properties.
                if (!string.IsNullOrWhiteSpace(jsonnProps))
                {
                    var obj = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(jsonnProps);
                    foreach(var item in obj)
                    {
                        // Each property value is converted from its JsonElement by the GetValue
                        // extension before reporting.
                        dic[item.Key]=item.Value.GetValue();
                    }
                }
                DataReporter.TrackEvent(eventName, dic);
                //埋点成功，向api返回码：0
                if (Config.ProductType==Config.ProductChannel.LZ)
                {
                    return "";

                }
                return JsonSerializer.Serialize(new RequestResp<int>(0));

            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "web调用原生事件埋点错误");
                //埋点失败，向api返回码：-1
                if (Config.ProductType == Config.ProductChannel.LZ)
                {
                    return ex.Message;

                }
                return JsonSerializer.Serialize(new RequestResp<int>(-1));
            }
        }
        #endregion

        #region 替身帐号
        /// <summary>
        /// 关闭空白桌面页面
        /// </summary>
        public void CloseBlankSetFrame()
        {
            // The subscriber closes the blank frame; nothing is passed.
            Global.Container.Resolve<IEventAggregator>().GetEvent<CloseBlankSetFrameEvent>().Publish();
        }

        public void DragBlankSetFrame()
        {
            // Signals a mouse-down on the blank frame so its owner can handle it, for example by
            // starting a drag.
            Global.Container.Resolve<IEventAggregator>().GetEvent<MouseDownBlankSetFrameEvent>().Publish();
        }
        #endregion

        #region 通行证结构体
        /// <summary>
        /// Carries the pass-page request from ActivityPass to the Set view. Every field defaults to
        /// an empty string, so the receiver never sees null for a field the caller left unset.
        /// </summary>
        public class PassOrganizeInfo
        {
            public string From { get; set; } = string.Empty; //Web接口来源
            public string CharacterId { get; set; } = string.Empty; //人物ID
            public string FigureId { get; set; } = string.Empty;//形象ID
            public string BackgroundId { get; set; } = string.Empty; //场景ID
            public string BubbleId { get; set; } = string.Empty; //气泡ID
            public string ActivityId { get; set; } = string.Empty;//活动ID
            public string SiteId { get; set; } = string.Empty;    //专题，活动来源        
        }

        #endregion
    }
}
