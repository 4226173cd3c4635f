/*
 * A dialog offering three ways to get coins: Task, Shop or Pass. Each button posts
 * GetCoins_Page_Btn_Click with a "work" tag naming its choice, then opens the matching destination
 * and closes this popup. On load it posts GetCoins_Page with from set to add_button and hides the
 * pass option for the tx_mascot product channel. Each click handler runs its open-and-close step
 * through the application dispatcher and logs any exception instead of letting it escape.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using static PetDesktopApp.Helper.WebViewInterop;
using PetDesktopApp.Views.Set;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Popup;

/// <summary>
/// GetCoinsPopup.xaml 的交互逻辑
/// </summary>
public partial class GetCoinsPopup : DialogWindow
{
    public GetCoinsPopup()
    {
        InitializeComponent();
        Loaded += GetCoinsPopup_Loaded;
    }

    private void GetCoinsPopup_Loaded(object sender, RoutedEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.GetCoins_Page, new JObject() { ["from"] = "add_button"});
        // Collapsed rather than Hidden, so the pass entry takes no layout space in tx_mascot
        // builds; every other channel shows it.
        if(Config.ProductType == Config.ProductChannel.tx_mascot)
        {
            this.GoPassPageGetCoins.Visibility = Visibility.Collapsed;
        }
        else
        {
            this.GoPassPageGetCoins.Visibility = Visibility.Visible;
        }
    }

    private void TaskToGetButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.GetCoins_Page_Btn_Click, new JObject() { ["work"] = "Task" });
            // Close runs only after ShowDialog returns; an exception from either call, or from the
            // Post above, is caught below and logged with the Task label.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
                this.Close();
            });
            
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "GetCoins_Page_Btn_Click To Task:");
        }

    }
    private void ShopToBuyButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.GetCoins_Page_Btn_Click, new JObject() { ["work"] = "Shop" });
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "Doubi");
                this.Close();
            });
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "GetCoins_Page_Btn_Click To Shop:");
        }
    }
    private void PassToGetButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.GetCoins_Page_Btn_Click, new JObject() { ["work"] = "Pass" });
            Application.Current.Dispatcher.Invoke(() =>
            {
                // From is set to GetCoinsPopup so the pass page is told where it was opened from.
                Set.Set.OpenPassPage(new PassOrganizeInfo() { From = "GetCoinsPopup" });
                this.Close();
            });
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "GetCoins_Page_Btn_Click To Pass:");
        }
    }
}
