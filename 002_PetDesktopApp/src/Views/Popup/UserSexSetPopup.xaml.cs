/*
 * Lets the user set or change their gender with a combo box and sends the selected item's Tag as
 * the gender id. An empty StringInfo from the caller means no gender is set yet. That choice
 * decides the default selection, the title and the success text. On success the popup publishes
 * UpdateUserInfo, shows a success dialog over the caller's parent window and closes. It also
 * closes whenever CloseUpdateOrVerifyAccountWindow is published: it subscribes to that event on
 * Loaded and unsubscribes on Closing.
 */
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.ViewModels.Set;
using PetService.Http.Setting;
using System;
using System.Windows;
using System.Windows.Controls;
using static PetDesktopApp.ViewModels.Set.SetViewModel;

namespace PetDesktopApp.Views.Popup;

public partial class UserSexSetPopup : DialogWindow
{
    /// <summary>
    /// 外部传入的字符串窗口信息
    /// </summary>
    WndAddStringInfoClass wndaddinfo;
    
    /// <summary>
    /// 是否正在请求
    /// </summary>
    private bool IsRequest { get; set; } = false;
    public UserSexSetPopup(WndAddStringInfoClass wndaddstring)
    {
        InitializeComponent();
        this.wndaddinfo = wndaddstring;

        this.Loaded += UserSexSetPopup_Loaded;
        this.Closing += UserSexSetPopup_Closing;
    }

    private void UserSexSetPopup_Loaded(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrEmpty(this.wndaddinfo.StringInfo))
        {
            this.UserSexComboBox.SelectedValue = "1";
            this.UserSexSetTitle.Text = Assets.LanguageSourse.Language.SetTheGender;//设置性别
        }
        else
        {
            this.UserSexComboBox.SelectedValue = this.wndaddinfo.StringInfo;
            this.UserSexSetTitle.Text = Assets.LanguageSourse.Language.ChangeGender;//修改性别
        }

        //SetPage关闭则本窗口也关闭
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(UpdateCancelcmd, ThreadOption.UIThread);
    }

    private void UserSexSetPopup_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        // Pairs with the Subscribe in Loaded, so a later publish no longer reaches this window.
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(UpdateCancelcmd);
    }

    private void UpdateCancelcmd()
    {
        this.Close();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void SureBtn_Click(object sender, RoutedEventArgs e)
    {
        UpdateUserSex();
    }

    private async void UpdateUserSex()
    {
        // With no ComboBoxItem selected there is no Tag to send, so only the error text is set.
        if (this.UserSexComboBox.SelectedItem is not ComboBoxItem item)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                this.SetSexPickerError.Text = Assets.LanguageSourse.Language.FailedToSetUserGender;
            });
            return;
        }

        // An overlapping call shows the wait text but still sends its own request.
        if (this.IsRequest)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                this.SetSexPickerError.Text = Assets.LanguageSourse.Language.TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou;
            });
        }

        this.IsRequest = true;
        // The selected item's Tag is the gender id sent to the service.
        var res = await UpdateAccountRequest.UpdateUserSexInterface(Convert.ToInt32(item.Tag));//更新性别信息
        this.IsRequest = false;

        if (res != null && res.ErrorCode == 0)
        {
            //提示设置成功：已成功设置/修改性别
            string DisplayText = string.Empty;
            // Same empty check as in Loaded, so a first-time set and a change show different
            // success text.
            if (string.IsNullOrEmpty(this.wndaddinfo.StringInfo))
            {
                DisplayText = Assets.LanguageSourse.Language.TheSetupWasSuccessful;
            }
            else
            {
                DisplayText = Assets.LanguageSourse.Language.TheModificationWasSuccessful;
            }
            // The publish, the dialog and Close run together on the UI thread. The dialog is given
            // the caller's Parentwnd, not this window, which closes right after.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UpdateUserInfo>().Publish();
                ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow
                {
                    window = this.wndaddinfo.Parentwnd,
                    stringInfo = DisplayText//"Set successfully"
                });
                this.Close();
            });
        }
        else
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // A null response also ends here, with nothing after the colon.
                this.SetSexPickerError.Text = Assets.LanguageSourse.Language.FailedToSetUserGender + ":" + res?.ErrorMessage;
            });
        }
    }
}
