/*
 * Turns a JSON list of reward records into a series of popup pages that appear one at a time
 * inside one notification window. ParseGoodsInfoAndShowNotification sorts the rewards into three
 * queues: item lists, related promotion lists, and character or skin rewards. ShowReceivedItems
 * then takes the next entry and sets ContentViewModel and NotificationType to the matching page
 * view model. Each page view model gets ShowReceivedItems as its continuation, so closing or
 * confirming a page moves on to the next one. When every queue is empty, NotificationType is
 * cleared and CloseCallback runs; parse or page failures are posted as analytics events rather
 * than rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PetDesktopApp.Domain.Model;

using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Live2D;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.CustomMessageBox;
using PetDesktopApp.Web;

using PetService.Http;
using PetService.Http.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using static PetDesktopApp.ViewModels.Set.SetViewModel;

namespace PetDesktopApp.ViewModels.ReceiveProps
{
    /// <summary>
    /// Hosts the current reward page. The queues below persist between pages and are rebuilt only
    /// by a new call to ParseGoodsInfoAndShowNotification.
    /// </summary>
    public class ReceiveAllPropsNotificationViewModel : BindableBase
    {
        /// <summary>
        /// 相关弹窗的数据
        /// </summary>
        private RelatedPopupDataInfo _relatepopupdata;
        /// <summary>
        /// 展示最外层的宣传弹窗
        /// </summary>
        public Window ParentWnd { get; set; }
        /// <summary>
        /// 关闭弹窗的Action
        /// </summary>
        public System.Action CloseCallback { get; set; }
        /// <summary>
        /// Selects which page template is shown; null means no page is active.
        /// </summary>
        private RetrieveItemNotificationType? notificationType;
        public RetrieveItemNotificationType? NotificationType
        {
            get { return notificationType; }
            set { SetProperty(ref notificationType, value); }
        }
        /// <summary>
        /// Holds a ReceivePropsAddPromoteViewModel, ReceivePropsViewModel or
        /// ReceiveCharacterViewModel, matching NotificationType.
        /// </summary>
        private object contentViewModel;
        public object ContentViewModel
        {
            get { return contentViewModel; }
            set { SetProperty(ref contentViewModel, value); }
        }

        public ReceiveAllPropsNotificationViewModel()
        {

        }

        /// <summary>
        /// 是否包含提示您可以去兑换商店领取使用的奖励提示
        /// </summary>
        private bool _haveOutconstationProps;
        public bool HaveOutconstationProps
        {
            get { return _haveOutconstationProps; }
            set
            {
                SetProperty(ref _haveOutconstationProps, value);
            }
        }
        /// <summary>
        /// Item lists from type 1 rewards, one collection per reward that has goods;
        /// _relatePropsList is filled the same way from RelatedGoodsList.
        /// </summary>
        private ConcurrentQueue<ObservableCollection<GoodsTypeInfo>> _propsList = new ConcurrentQueue<ObservableCollection<GoodsTypeInfo>>();
        private ConcurrentQueue<ObservableCollection<GoodsTypeInfo>> _relatePropsList = new ConcurrentQueue<ObservableCollection<GoodsTypeInfo>>();
        /// <summary>
        /// Type 2 and type 3 rewards, each shown later on its own character page.
        /// </summary>
        private ConcurrentQueue<GetRewardInfo> _characterInfo = new ConcurrentQueue<GetRewardInfo>();
        /// <summary>
        /// Expects goodslist to be a JSON array of GetRewardInfo. A null or empty string, or an
        /// empty array, returns without touching the queues or showing anything.
        /// </summary>
        public void ParseGoodsInfoAndShowNotification(string goodslist, bool haveOutstationProps = false)
        {
            try
            {
                if (string.IsNullOrEmpty(goodslist)) return;
                var rewardInfos = JsonSerializer.Deserialize<List<GetRewardInfo>>(goodslist);
                if (rewardInfos == null || rewardInfos.Count < 1) return;
                // Published only once parsing has produced at least one reward, before the queues
                // are rebuilt.
                IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container).GetEvent<UpdateMainPageOverlayControlEvent>().Publish();
                // Rebuilding from scratch drops any pages still pending from an earlier call.
                _propsList.Clear();
                _relatePropsList.Clear();
                _characterInfo.Clear();
                HaveOutconstationProps = haveOutstationProps;
                foreach (var rewardInfo in rewardInfos)
                {
                    if (rewardInfo.RewardType == 1)
                    {
                        if (rewardInfo.GoodsList != null && rewardInfo.GoodsList.Count > 0)
                        {
                            _propsList.Enqueue(new ObservableCollection<GoodsTypeInfo>(rewardInfo.GoodsList));
                        }                        
                        if (rewardInfo.RelatedGoodsList != null && rewardInfo.RelatedGoodsList.Count > 0)
                        {
                            _relatePropsList.Enqueue(new ObservableCollection<GoodsTypeInfo>(rewardInfo.RelatedGoodsList));
                        }
                        // Overwritten by every type 1 reward, so promotion pages use the popup
                        // data of the last type 1 reward in the list, even when that value is
                        // null.
                        _relatepopupdata = rewardInfo.RelatedPopupData;
                    }

                    // Rewards of any other type are ignored.
                    if (rewardInfo.RewardType == 2 || rewardInfo.RewardType == 3)
                    {
                        _characterInfo.Enqueue(rewardInfo);
                    }
                }
            }
            catch (System.Exception e)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.Goods_Info_Parse_Failure, new Newtonsoft.Json.Linq.JObject
                {
                    ["errormsg"] = e.ToString()
                });
            }
            // Also runs after a parse exception, so whatever was queued before the failure is
            // still shown or the window closes. The early returns above skip this call.
            ShowReceivedItems();
        }



        /// <summary>
        /// Shows the next pending page in a fixed priority: item list paired with promotion list,
        /// then plain item list, then character reward. For example, two type 1 rewards where only
        /// the first has related goods, plus one skin reward, take three calls: a promotion page
        /// with the first goods and the related list, then a regular page with the second goods,
        /// then the skin page. A fourth call closes the window.
        /// </summary>
        private void ShowReceivedItems()
        {
            // Other overlays are closed on every step, before a page is chosen.
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container).GetEvent<CloseColdStart>().Publish();
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container).GetEvent<CloseActivityEmail>().Publish();
            try
            {
                // The property setters raise change notifications bound to the UI, so page
                // selection runs on the dispatcher thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ObservableCollection<GoodsTypeInfo> relategoods, regulargoods;
                    // The heads of both queues are taken together. If the promotion queue is
                    // empty, the item list falls through to the regular page below.
                    if (_relatePropsList.Count != 0 && _propsList.Count != 0 && _relatePropsList.TryDequeue(out relategoods) && _propsList.TryDequeue(out regulargoods))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.Goods_List_Page_Load);
                        ContentViewModel = new ReceivePropsAddPromoteViewModel(ParentWnd, new System.Action(ShowReceivedItems))
                        {
                            GetPropsListBox = regulargoods,
                            GetPropsAddPromoteListBox = relategoods,
                            RelatedPopupData = this._relatepopupdata
                        };
                        NotificationType = RetrieveItemNotificationType.RetrieveRegularItemAndPromotion;
                        return;
                    }
                    ObservableCollection<GoodsTypeInfo> goodslist;
                    if (_propsList.Count != 0 && _propsList.TryDequeue(out goodslist))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.Goods_List_Page_Load);
                        ContentViewModel = new ReceivePropsViewModel(new System.Action(ShowReceivedItems))
                        {
                            GetPropsListBox = goodslist,
                            HaveOutconstationPropToVis = HaveOutconstationProps
                        };
                        NotificationType = RetrieveItemNotificationType.RetrieveRegularItem;
                        return;
                    }
                    GetRewardInfo rewardInfos;
                    // Character pages come only after every item list has been shown.
                    if (_characterInfo.TryDequeue(out rewardInfos))
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.Get_Character_Page_Load);
                        ContentViewModel = new ReceiveCharacterViewModel(rewardInfos, ParentWnd, new System.Action(ShowReceivedItems),new System.Action(ClearAllRewardNotifications));
                        NotificationType = RetrieveItemNotificationType.RetrieveCharacter;
                        return;
                    }
                    // Nothing is left, so the template is cleared and the owner is asked to close
                    // the window.
                    NotificationType = null;
                    CloseCallback?.Invoke();
                });
            }
            catch (System.Exception e)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.Goods_Info_Parse_Failure, new Newtonsoft.Json.Linq.JObject
                {
                    ["errormsg"] = e.ToString()
                });
            }
        }

        /// <summary>
        /// Empties all three queues so the ShowReceivedItems call that follows goes straight to the
        /// close branch.
        /// </summary>
        private void ClearAllRewardNotifications()
        {
            _relatePropsList.Clear();
            _propsList.Clear();
            _characterInfo.Clear();
            ShowReceivedItems();
        }
    }
    /// <summary>
    /// Page for a newly received character (RewardType 2) or skin (RewardType 3). Its callbacks
    /// come from ReceiveAllPropsNotificationViewModel.
    /// </summary>
    public class ReceiveCharacterViewModel : BindableBase
    {
        private System.Action tryShowNextProp;
        private System.Action closeAllProps;
        private GetRewardInfo newcharacterinfo;
        private Window parentWnd;
        private bool isEnabled = true;

        /// <summary>
        /// Picks a banner image for the current language: RewardType 2 uses the character banner
        /// and 3 the skin banner. Any other type, or missing reward info, yields an empty string.
        /// </summary>
        public string CongratulationGetNewCharacter
        {
            get
            {
                switch (newcharacterinfo?.RewardType)
                {
                    case 2:
                        return "/Assets/Images/Static/CongratulationGetNewCharacter-" + AuthorizeManager.Instance.Lan + ".png";
                    case 3:
                        return "/Assets/Images/Static/CongratulationGetNewSkin-" + AuthorizeManager.Instance.Lan + ".png";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Characters, and rewards without OperateText, show NickName alone. A skin with NickName
        /// "Mimi" and OperateText "Winter" shows "Mimi-Winter".
        /// </summary>
        public string NewCharacterName
        {
            get
            {
                if (string.IsNullOrEmpty(newcharacterinfo?.OperateText) || newcharacterinfo?.RewardType == 2) return newcharacterinfo?.NickName;
                return $"{newcharacterinfo?.NickName}-{newcharacterinfo?.OperateText}";
            }
        }

        public string NewCharacterPic
        {
            get
            {
                return newcharacterinfo?.PicUrl;
            }
        }

        /// <summary>
        /// Set to false while the buy dialog is open so the page's bound controls can be disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetProperty(ref isEnabled, value);
            }
        }

        public ReceiveCharacterViewModel(GetRewardInfo newcharacterinfo, Window parent, System.Action tryShowNextProp,System.Action closeAllProps)
        {
            parentWnd = parent;
            this.newcharacterinfo = newcharacterinfo;
            CloseNewCharacterCmd = new DelegateCommand(CloseNewCharacter);
            NewCharacterUsingNowCmd = new AsyncDelegateCommand(UsingNowAndCloseNewCharacter);
            this.tryShowNextProp = tryShowNextProp;
            this.closeAllProps = closeAllProps;
        }

        /// <summary>
        /// Dismisses the page without applying the reward. It pushes the current character id to
        /// the UGC web command manager, logs the close and moves to the next page.
        /// </summary>
        private void CloseNewCharacter()
        {
            UGCWebCmdManager.Instance.PushGetCmdToUGC(System.Convert.ToInt32(Global.CurrentCharaterId));
            VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_CLOSE);
            tryShowNextProp?.Invoke();
        }

        /// <summary>
        /// Applies the reward at once when the user owns it, and otherwise goes through the buy
        /// dialog. The page advances only after an apply or a confirmed purchase.
        /// </summary>
        private async Task UsingNowAndCloseNewCharacter()
        {
            string jsonStr = JsonSerializer.Serialize(newcharacterinfo);
            int characterId = newcharacterinfo.CharacterId.GetValueOrDefault();
            try
            {
                // A missing ownership flag counts as owned. A CharacterId of 0 or missing still
                // leads to the buy dialog below.
                var ownerCharacter = newcharacterinfo.UserOwnsCharacter.GetValueOrDefault(true);
                if (characterId != 0 && !string.IsNullOrEmpty(jsonStr) && ownerCharacter)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_USING_NOW, new Newtonsoft.Json.Linq.JObject
                    {
                        ["from"] = "Get From Gift Pack"
                    });
                    ModelChecker.ApplyCharactor(characterId, jsonStr);
                    tryShowNextProp?.Invoke();
                    return;
                }

                var buyInfo = new BuyCharacterInfo
                {
                    window = parentWnd,
                    getRewardInfo = newcharacterinfo
                };
                // The command awaits the dialog's CompleteTask, so the page stays disabled until
                // the dialog finishes.
                IsEnabled = false;
                var buyCharacterWindow = ModalDialogManager.ShowDialog(DialogType.BuyCharacterWindow, buyInfo) as BuyCharacterWindow;
                await buyCharacterWindow.CompleteTask;
                IsEnabled = true;
                // A cancelled purchase leaves this page open so the user can choose again.
                if (buyCharacterWindow.IsConfirmBuy)
                {
                    tryShowNextProp?.Invoke();
                }
            }
            catch (System.Exception e)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_USING_NOW_FAILURE, new Newtonsoft.Json.Linq.JObject
                {
                    ["from"] = "Get From Gift Pack",
                    ["CharacterId"] = characterId,
                    ["JsonStr"] = jsonStr,
                    ["errormsg"] = e.ToString()
                });
            }

        }

        public ICommand CloseNewCharacterCmd { get; set; }
        public ICommand NewCharacterUsingNowCmd { get; set; }
    }
    /// <summary>
    /// Item page that also lists related promotion goods and offers a QR-code download prompt built
    /// from the related popup data.
    /// </summary>
    public class ReceivePropsAddPromoteViewModel : ReceivePropsViewModel
    {
        private Window ParantWindow;
        /// <summary>
        /// 相关弹窗的数据
        /// </summary>
        private RelatedPopupDataInfo _relatepopupdata;
        /// <summary>
        /// 相关弹窗的数据
        /// </summary>
        public RelatedPopupDataInfo RelatedPopupData
        {
            get { return _relatepopupdata; }
            set { SetProperty(ref _relatepopupdata, value); }
        }

        private ObservableCollection<GoodsTypeInfo> _getpropsaddpromotelistbox;
        public ObservableCollection<GoodsTypeInfo> GetPropsAddPromoteListBox
        {
            get { return _getpropsaddpromotelistbox; }
            set { SetProperty(ref _getpropsaddpromotelistbox, value); }
        }
        /// <summary>
        /// ParantWindow becomes the owner passed to the QR-code dialog.
        /// </summary>
        public ReceivePropsAddPromoteViewModel(Window parent, Action tryShowNextProp) : base(tryShowNextProp)
        {
            ParantWindow = parent;
            DownloadAPPCmd = new DelegateCommand(DownloadAPP);
        }

        private void DownloadAPP()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.Download_APP, new Newtonsoft.Json.Linq.JObject
            {
                ["from"] = "goods_list"
            });
            // Invoke runs the dialog call on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.ActivityPromoteQRcode, new PromotePageInfo
                {
                    RelatedPopupData = this.RelatedPopupData,
                    ParantWindow = ParantWindow
                });
            });
        }
        public ICommand DownloadAPPCmd { get; set; }
    }
    /// <summary>
    /// Page listing received items. Acknowledging it logs a close event and hands control back
    /// through tryShowNextProp.
    /// </summary>
    public class ReceivePropsViewModel : BindableBase
    {
        private System.Action tryShowNextProp;
        private ObservableCollection<GoodsTypeInfo> _getpropslistbox;
        private bool _haveOutconstationPropToVis;

        public ObservableCollection<GoodsTypeInfo> GetPropsListBox
        {
            get { return _getpropslistbox; }
            set { SetProperty(ref _getpropslistbox, value); }
        }

        public bool HaveOutconstationPropToVis
        {
            get { return _haveOutconstationPropToVis; }
            set { SetProperty(ref _haveOutconstationPropToVis, value); }
        }

        public ReceivePropsViewModel(System.Action tryShowNextProp)
        {
            GetPropsReadCmd = new DelegateCommand(GetPropsRead);
            this.tryShowNextProp = tryShowNextProp;
        }


        private void GetPropsRead()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.Goods_List_Page_Close);
            tryShowNextProp?.Invoke();
        }

        public ICommand GetPropsReadCmd { get; set; }
    }
}
