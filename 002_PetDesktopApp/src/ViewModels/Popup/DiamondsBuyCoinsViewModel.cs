/*
 * Backs the dialog that exchanges diamonds for coins. The constructor wires the commands and
 * starts LoadedPackageInfo, which picks the first package that can be bought and has no purchase
 * limit, then sets its coins and price before the quantity so the totals compute correctly. Every
 * quantity edit, typed or from the plus and minus commands, passes through the BuyPackageNumber
 * setter, which cleans the text, keeps it at least 1, toggles both buttons and recomputes
 * CostDiamondsNumber and GetCoinsNumber. GoBuy sends the exchange and, on insufficient diamonds,
 * hands over to the payment popup while this dialog is hidden.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Views.Set;
using PetService.Http.Activity;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace PetDesktopApp.ViewModels.Popup
{
    public class DiamondsBuyCoinsViewModel : BindableBase
    {
        /// <summary>
        /// 外部传入的购买窗口
        /// </summary>
        private Window diamondsBuyCoinsWnd { get; set; }

        /// <summary>
        /// 主窗口
        /// </summary>
        public Window ParentWnd { get; set; }
        /// <summary>
        /// 关闭时的回调
        /// </summary>
        public Action CloseCallback { get; set; }

        /// <summary>
        /// Coins for one package, Coins plus GiveCoins; the BuyPackageNumber setter multiplies it
        /// by the quantity.
        /// </summary>
        private int _packageCoinsNumber;
        /// <summary>
        /// 获取的逗币数额
        /// </summary>
        public int PackageCoinsNumber
        {
            get { return _packageCoinsNumber; }
            set
            {
                SetProperty(ref _packageCoinsNumber, value);
            }
        }

        /// <summary>
        /// Kept as a string because it is bound to editable text; the derived totals are recomputed
        /// in the setter's finally block.
        /// </summary>
        private string _buyPackageNumber;
        /// <summary>
        /// 购买套餐数量
        /// </summary>
        public string? BuyPackageNumber
        {
            get { return _buyPackageNumber; }
            set
            {
                try
                {
                    // Non-digits are stripped, so "a12b" becomes "12". Text with no digits leaves
                    // an empty string, which Convert.ToInt32 rejects with FormatException, and a
                    // number beyond int range throws OverflowException; both land in the catch and
                    // reset the quantity to 1. A null value throws in Regex.Replace and is handled
                    // the same way.
                    value = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d]", "");
                    int result = Convert.ToInt32(value);
                    // Zero is raised to "1"; result keeps 0, but the next check still disables the
                    // minus button, matching a quantity of 1.
                    if (result < 1)
                    {
                        value = "1";
                    }
                    if (result <= 1)
                    {
                        DeclineBtnEnable = false;
                    }
                    else
                    {
                        DeclineBtnEnable = true;
                    }
                    // Only a quantity of exactly int.MaxValue disables the plus button, since
                    // larger text already failed to convert.
                    if (result >= int.MaxValue)
                    {
                        AddBtnEnable = false;
                    }
                    else
                    {
                        AddBtnEnable = true;
                    }
                    SetProperty(ref _buyPackageNumber, value);
                }
                catch (Exception)
                {
                    value = "1";
                    DeclineBtnEnable = false;
                    AddBtnEnable = true;
                    SetProperty(ref _buyPackageNumber, value);
                }
                finally
                {
                    // Runs after both the normal path and the catch. Example: CurrentPrice "30",
                    // quantity "3" and PackageCoinsNumber 120 give CostDiamondsNumber 90 and
                    // GetCoinsNumber 360. Before a package loads, CurrentPrice is null, which
                    // Convert.ToInt32 turns into 0.
                    CostDiamondsNumber = Convert.ToInt32(CurrentPrice) * Convert.ToInt32(_buyPackageNumber);
                    GetCoinsNumber = PackageCoinsNumber * Convert.ToInt32(_buyPackageNumber);
                }
            }
        }

        private string _currentPrice;
        /// <summary>
        /// 当前套餐价格
        /// </summary>
        public string CurrentPrice
        {
            get { return _currentPrice; }
            set
            {
                SetProperty(ref _currentPrice, value);
            }
        }
        /// <summary>
        /// 兑换套餐id
        /// </summary>
        private int? _diamondToCoinsPackageId;
        public int? DiamondToCoinsPackId
        {
            get { return _diamondToCoinsPackageId; }
            set
            {
                SetProperty(ref _diamondToCoinsPackageId, value);
            }
        }


        private int _costDiamondsNumber;
        /// <summary>
        /// 消耗钻石数额
        /// </summary>
        public int CostDiamondsNumber
        {
            get { return _costDiamondsNumber; }
            set
            {
                SetProperty(ref _costDiamondsNumber, value);
            }
        }

        private int _getCoinsNumber;
        /// <summary>
        /// 获得逗币数额
        /// </summary>
        public int GetCoinsNumber
        {
            get { return _getCoinsNumber; }
            set
            {
                SetProperty(ref _getCoinsNumber, value);
            }
        }


        private bool _declineBtnEnable;
        /// <summary>
        /// 购买套餐数量 减少 按钮
        /// </summary>
        public bool DeclineBtnEnable
        {
            get { return _declineBtnEnable; }
            set
            {
                SetProperty(ref _declineBtnEnable, value);
            }
        }

        /// <summary>
        /// Starts true while the minus button starts false, matching the initial quantity of 1.
        /// </summary>
        private bool _addBtnEnable = true;
        /// <summary>
        /// 购买套餐数量 增加 按钮
        /// </summary>
        public bool AddBtnEnable
        {
            get { return _addBtnEnable; }
            set
            {
                SetProperty(ref _addBtnEnable, value);
            }
        }
        /// <summary>
        /// 购买套餐数量 减少 命令
        /// </summary>
        public ICommand DeclineValueBtn { get; set; }
        /// <summary>
        /// 购买套餐数量 增加 命令
        /// </summary>
        public ICommand AddValueBtn { get; set; }
        /// <summary>
        /// 取消购买命令
        /// </summary>
        public ICommand GoBuyCancelCmd { get; set; }
        /// <summary>
        /// 使用钻石购买逗币
        /// </summary>
        public ICommand GoBuyCmd { get; set; }

        /// <summary>
        /// LoadedPackageInfo is async void, so the constructor returns before package data arrives,
        /// and the totals stay at 0 until then.
        /// </summary>
        public DiamondsBuyCoinsViewModel(Window wnd)
        {
            diamondsBuyCoinsWnd = wnd;
            DeclineValueBtn = new DelegateCommand(DeclineValue);
            AddValueBtn = new DelegateCommand(AddValue);
            GoBuyCancelCmd = new DelegateCommand(GoBuyCancel);
            GoBuyCmd = new DelegateCommand(GoBuy);
            LoadedPackageInfo();
        }
        /// <summary>
        /// 从服务器中获取套餐信息
        /// </summary>
        private async void LoadedPackageInfo()
        {
            try
            {
                //调用服务器数据
                var res = await GetPackageInfo.GetDiamondToCoinsPackageINfoAsync();
                // A non-empty list with no package that is both buyable and unlimited sets nothing
                // and shows no message; an error code or an empty list shows the not-found
                // message.
                if (res?.ErrorCode == 0 && res.Data.DiamondToCoinsList.Count >= 1)
                {
                    var takeFirst = res.Data.DiamondToCoinsList?.FirstOrDefault(item => item.CanBuy == true && item.IsBuyLimit == false);
                    if (takeFirst != null)
                    {
                        // Coins and price are set before BuyPackageNumber because assigning "1"
                        // runs the setter that multiplies them; a missing price becomes "0" and
                        // missing coin amounts count as 0.
                        DiamondToCoinsPackId = takeFirst.DiamondToCoinsPackageId;//兑换套餐id
                        PackageCoinsNumber = (takeFirst.Coins.GetValueOrDefault() + takeFirst.GiveCoins.GetValueOrDefault());//要购买的套餐获得的逗币数额
                        CurrentPrice = takeFirst.CurrentPrce ?? "0";//套餐价格
                        BuyPackageNumber = "1";//默认获取多少套餐
                    }
                }
                else
                {
                    DialogMessageBox.Show(Language.NoPackageWasFound, "", MessageBoxButton.OK);
                }
            }
            catch (Exception)
            {
                DialogMessageBox.Show(Language.NoPackageWasFound, "", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// 购买套餐
        /// </summary>
        private async void GoBuy()
        {
            try
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.coins_recharge_buy);
                // The request carries the chosen package id, which is null if no package was
                // loaded, and the current quantity.
                var res = await GetPackageInfo.DiamondToCoinsAsync(new DiamondToCoinsInfo
                {
                    DiamondToCoinId = DiamondToCoinsPackId,
                    Number = Convert.ToInt32(BuyPackageNumber)
                });
                if (res?.ErrorCode == 0)
                {
                    diamondsBuyCoinsWnd.Close();
                }
                else if (res?.ErrorCode == 41912)//钻石不足
                {
                    // Insufficient diamonds: on the UI thread the payment popup opens with
                    // ParentWnd and a source tag, this dialog is hidden, and a Closed handler
                    // shows it again when the popup goes away; exceptions while opening the popup
                    // go to analytics, not to the user.
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            PaymentPopup payWnd = ModalDialogManager.ShowDialog(DialogType.PaymentPopup, new ViewModels.Set.SetViewModel.PaymentInfo
                            {
                                Parentwnd = ParentWnd,
                                From = "DiamondsToCoinsPage"
                            }) as PaymentPopup;
                            diamondsBuyCoinsWnd.Hide();
                            //跳转购物界面
                            if (payWnd != null)
                            {
                                payWnd.Closed += (s,e) => 
                                {
                                    diamondsBuyCoinsWnd.Show();
                                };//跳转购物界面关闭这个弹窗还在
                            }
                        }
                        catch (Exception ex)
                        {
                            VolcDataRequestManager.Instance.Post(VolcEvents.ShowPaymentError, new JObject { { "ErrorMsg", ex.ToString() } });
                        }
                    }));
                    // Posted after the dispatched block has finished, since Dispatcher.Invoke
                    // waits for it.
                    VolcDataRequestManager.Instance.Post(VolcEvents.Balance_Insufficient_Recharge);
                }
                else
                {
                    // Any other error code shows the server's message.
                    DialogMessageBox.Show($"{res.ErrorMessage}", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request or the quantity conversion are shown to the user as
                // their message.
                DialogMessageBox.Show($"{ex.Message}", "", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// 取消购买
        /// </summary>
        private void GoBuyCancel()
        {
            diamondsBuyCoinsWnd.Close();
        }

        #region 套餐购买数量增减
        /// <summary>
        /// value +1
        /// </summary>
        private void AddValue()
        {
            // Both steps go through the BuyPackageNumber setter, so clamping, button states and
            // totals follow; stepping down from 1 gives "0", which the setter turns back into "1".
            BuyPackageNumber = (Convert.ToInt32(BuyPackageNumber) + 1).ToString();
        }
        /// <summary>
        /// value -1
        /// </summary>
        private void DeclineValue()
        {
            BuyPackageNumber = (Convert.ToInt32(BuyPackageNumber) - 1).ToString();
        }
        #endregion
    }
}
