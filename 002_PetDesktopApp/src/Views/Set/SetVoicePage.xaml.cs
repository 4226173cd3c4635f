/*
 * Code-behind for the voice settings page: besides binding to SetViewModel and posting
 * SETTING_VOICE_PAGE on load, it keeps the audio device combo box on its first item and sends any
 * other pick to the Windows sound settings.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using Prism.Ioc;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetVoicePage.xaml 的交互逻辑
/// </summary>
public partial class SetVoicePage : Page
{
    public SetVoicePage()
    {
        InitializeComponent();
        DataContext = Global.Container.Resolve<SetViewModel>();

        Loaded += SetVoicePage_Loaded;
    }
    private void SetVoicePage_Loaded(object sender, RoutedEventArgs e)
    {
        VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_VOICE_PAGE);
    }
    private void OnAudioDeviceComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // 避免影响列表已经加载数据
        var comboBox = sender as ComboBox;

        if (comboBox == null) return;

        // Picking index 2, say, opens ms-settings:sound through the shell and snaps back to 0; a
        // cleared selection (-1) only snaps back. The reset re-raises this handler with index 0,
        // which does nothing.
        if (comboBox.SelectedIndex != 0)
        {
            if (comboBox.SelectedIndex > 0)
            {
                Process.Start(new ProcessStartInfo("ms-settings:sound") { UseShellExecute = true });
            }

            comboBox.SelectedIndex = 0;
            e.Handled = true;
            return;
        }
    }
}
