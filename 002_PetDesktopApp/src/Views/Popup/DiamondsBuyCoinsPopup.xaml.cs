/*
 * A dialog window that, once loaded, posts the conis_recharge_dialog_show event through
 * VolcDataRequestManager with a payload marking it as shown from the package view for a character.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace PetDesktopApp.Views.Popup;

/// <summary>
/// DiamondsBuyCoinsPopup.xaml 的交互逻辑
/// </summary>
public partial class DiamondsBuyCoinsPopup : DialogWindow
{
    public DiamondsBuyCoinsPopup()
    {
        InitializeComponent();
        this.Loaded += DiamondsBuyCoinsPopup_Loaded;
    }

    private void DiamondsBuyCoinsPopup_Loaded(object sender, RoutedEventArgs e)
    {
        // Posting from Loaded rather than the constructor ties the event to the window appearing,
        // not merely being created.
        VolcDataRequestManager.Instance.Post(VolcEvents.conis_recharge_dialog_show, new JObject()
        {
            ["from"] = "Package Show",
            ["type"] = "character"
        });
    }
}
