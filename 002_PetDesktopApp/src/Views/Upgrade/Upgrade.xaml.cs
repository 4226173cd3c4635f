/*
 * Upgrade dialog that exposes a task completed when the window closes, and opens clicked links in
 * the system's default handler after logging them.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using static PetDesktopApp.Helper.CommonHelper;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Upgrade;
using PetDesktopApp.Views.Set;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PetDesktopApp.Views.Upgrade;

/// <summary>
/// Upgrade.xaml 的交互逻辑
/// </summary>
public partial class Upgrade : DialogWindow
{
    /// <summary>
    /// Completed by the Closed handler, so callers can await the dialog's closing instead of
    /// blocking on it.
    /// </summary>
    public TaskCompletionSource CloseTaskSource { get; private set; }
    public Upgrade()
    {
        this.InitializeComponent();
        CloseTaskSource = new TaskCompletionSource();
        this.Closed += Upgrade_Closed;
    }

    private void Upgrade_Closed(object sender, EventArgs e)
    {
        CloseTaskSource.SetResult();
    }

    private void TextBlock_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE_CLICK_URI_Link, new JObject { ["uri"] = e.Uri.AbsoluteUri });
        // UseShellExecute lets the OS open the URL with its registered handler; Handled stops
        // further navigation processing.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }
}
