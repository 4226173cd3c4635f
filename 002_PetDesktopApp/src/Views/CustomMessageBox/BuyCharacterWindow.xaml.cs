/*
 * A confirmation dialog for buying a character. On load it fills in the avatar, nickname, price
 * and currency from BuyCharacterInfo. The buy button sends the purchase request on a pool thread
 * and branches on the error code. On success, it applies the character, sets IsConfirmBuy and
 * closes the window. For codes 41907 and 41912, it hides this window behind a popup and shows it
 * again when that popup closes. CompleteTask completes only on the real Closed event, so callers
 * can await the end of the whole flow, popups included. Passively_Close keeps the generic close
 * event from being posted when Buy or Cancel caused the close.
 */
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Live2D;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using PetService.Http;
using PetService.Http.Character;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using static PetDesktopApp.ViewModels.Set.SetViewModel;

namespace PetDesktopApp.Views.CustomMessageBox
{
    /// <summary>
    /// BuyCharacterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BuyCharacterWindow : DialogWindow
    {
        /// <summary>
        /// This becomes true only after a purchase response with error code 0. It is set before the
        /// close is dispatched, so callers awaiting CompleteTask see it.
        /// </summary>
        public bool IsConfirmBuy { get; private set; } = false;

        /// <summary>
        /// The Buy and Cancel handlers set this, so BuyCharacterWindow_Closed does not also post
        /// Character_Purchase_Close.
        /// </summary>
        bool Passively_Close = false;

        /// <summary>
        /// 购买的人物信息
        /// </summary>
        private BuyCharacterInfo? buyCharacterInfo { get; set; }

        /// <summary>
        /// Hide() during the popup detours does not complete this. Only the Closed handler does.
        /// </summary>
        private TaskCompletionSource<bool> _completeTaskSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// 窗口完成任务，等于窗口真正关闭
        /// </summary>
        public Task CompleteTask => _completeTaskSource.Task;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="info"></param>
        public BuyCharacterWindow(BuyCharacterInfo? info)
        {
            InitializeComponent();

            buyCharacterInfo = info;
            // The controls are filled in on Loaded, not in the constructor.
            this.Loaded += BuyCharacterWindow_Loaded;

            VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Load);

            Closed += BuyCharacterWindow_Closed;
        }

        /// <summary>
        /// 加载可视化数据
        /// </summary>
        private void BuyCharacterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AvatarImage.Source = new BitmapImage(new Uri(buyCharacterInfo.getRewardInfo.defaultFigureInfo.DefaultFigureAvatar, UriKind.RelativeOrAbsolute));
                NickNameText.Text = buyCharacterInfo.getRewardInfo.NickName;
                CoinsNum.Text = buyCharacterInfo.getRewardInfo.CurrentPrice;
                // A PriceType of null or 0 selects the Coins label, and any other value selects
                // Diamond. Example: PriceType 1 shows Diamond.
                Money.Text = buyCharacterInfo.getRewardInfo.PriceType.GetValueOrDefault() == 0 ? Assets.LanguageSourse.Language.Coins : Assets.LanguageSourse.Language.Diamond;
            }
            catch (Exception ex)
            {
                // The fallback uses an empty avatar path, an empty nickname and a price of "0". It
                // then reports the error and disables BuyButton, so no purchase can start from a
                // partly filled dialog.
                AvatarImage.Source = new BitmapImage(new Uri(buyCharacterInfo.getRewardInfo?.defaultFigureInfo?.DefaultFigureAvatar ?? String.Empty, UriKind.RelativeOrAbsolute));
                NickNameText.Text = buyCharacterInfo?.getRewardInfo?.NickName ?? String.Empty;
                CoinsNum.Text = buyCharacterInfo?.getRewardInfo?.CurrentPrice ?? "0";
                Money.Text = buyCharacterInfo.getRewardInfo.PriceType.GetValueOrDefault() == 0 ? Assets.LanguageSourse.Language.Coins : Assets.LanguageSourse.Language.Diamond;
                LogUtil.LogError(ex, "Open BuyCharacter Window Error");
                DialogMessageBox.Show("Init Error " + ex.Message);
                BuyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// 关闭购买皮肤弹窗
        /// </summary>
        private void BuyCharacterWindow_Closed(object? sender, EventArgs e)
        {
            
            if (!Passively_Close)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Close);
            }
            // This runs for every kind of close, so awaiting callers are always released when the
            // window closes.
            _completeTaskSource.SetResult(true);
        }

        /// <summary>
        /// 点击确认购买按钮
        /// </summary>
        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is never reset, so any later close of this window also skips the close
            // event.
            Passively_Close = true;
            VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Buy);
            ToBuyCharacter();
        }


        /// <summary>
        /// 点击确认 购买人物
        /// </summary>
        private async void ToBuyCharacter()
        {
            // The request runs on the thread pool. Each UI change below is sent back through
            // Application.Current.Dispatcher.Invoke, which blocks this thread until that change is
            // done.
            await Task.Run(async () =>
            {
                try
                {

                    // The reward info is serialized before the request, so ApplyCharactor gets it
                    // as JSON together with the character id.
                    string jsonStr = JsonSerializer.Serialize(buyCharacterInfo.getRewardInfo);
                    // A null CharacterId or DefaultFigureId becomes 0.
                    int characterId = buyCharacterInfo.getRewardInfo.CharacterId.GetValueOrDefault();
                    int defauleFigureId = buyCharacterInfo.getRewardInfo.DefaultFigureId.GetValueOrDefault();

                    HttpBaseResponse<BuyCharacterResponse> res = await CharacterRequest.BuyCharacterCmdRequest(1, characterId, defauleFigureId);
                    if (res != null && res.ErrorCode == 0)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_USING_NOW, new Newtonsoft.Json.Linq.JObject()
                        {
                            ["from"] = "Get From Gift Pack"
                        });
                        // The character is applied only on success, before the window closes.
                        ModelChecker.ApplyCharactor(characterId, jsonStr);
                        IsConfirmBuy = true;
                        Application.Current.Dispatcher.Invoke(new Action(() => this.Close()));
                    }
                    else if (res != null && res.ErrorCode == 41907)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Balance_Insufficient, new Newtonsoft.Json.Linq.JObject()
                        {
                            ["errorcode"] = res.ErrorCode,
                            ["errormsg"] = res.ErrorMessage
                        });
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.Hide();
                            // The type pattern both checks and casts the result. This window is
                            // shown again only from the popup's Closed handler.
                            if (ModalDialogManager.ShowDialog(DialogType.DiamondsBuyCoinsPopup, buyCharacterInfo.window) is Views.Popup.DiamondsBuyCoinsPopup popup)
                            {
                                popup.Closed += (s, e) =>
                                {
                                    this.Show();
                                };
                            }
                        }));
                    }
                    else if (res != null && res.ErrorCode == 41912)
                    {
                        // For 41912, the payment popup opens with the parent window and a From
                        // tag. Its Closed handler shows this window again.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                
                                var m = ModalDialogManager.ShowDialog(DialogType.PaymentPopup, new PaymentInfo()
                                {
                                    Parentwnd = buyCharacterInfo.window,
                                    From = "BuyCharacterWindow"
                                }) as Views.Set.PaymentPopup;
                                this.Hide();
                                if (m != null)
                                {
                                    m.Closed += (s, e) =>
                                    {
                                        this.Show();
                                    };
                                }
                            }
                            catch (Exception ex)
                            {
                                VolcDataRequestManager.Instance.Post(VolcEvents.ShowPaymentError, new Newtonsoft.Json.Linq.JObject()
                                {
                                    ["ErrorMsg"] = ex.ToString()
                                });

                            }
                        }));
                        // This is posted from the pool thread after the dispatcher call returns.
                        VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Recharge);

                    }
                    else
                    {
                        // Any other code shows the server's message and posts the failure event
                        // with the code and message. The window stays open.
                        DialogMessageBox.Show(res.ErrorMessage);
                        VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Buy_Failure, new Newtonsoft.Json.Linq.JObject()
                        {
                            ["errorcode"] = res.ErrorCode,
                            ["errormsg"] = res.ErrorMessage
                        });
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the request or its handling is logged and shown with its
                    // full text.
                    LogUtil.LogError(ex, "Buy Character error");
                    DialogMessageBox.Show("Buy Character Error: " + ex.ToString());
                }

            });
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        private void CancleBuyButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close, so only Character_Purchase_Cancel is posted, not the
            // generic close event.
            Passively_Close = true;
            VolcDataRequestManager.Instance.Post(VolcEvents.Character_Purchase_Cancel);
            this.Close();
        }
    }
}
