/*
 * Shows a promotion dialog filled from a server popup record, taking its title, subtitle, image
 * and button label straight from that record, and reports load and close as telemetry. What the
 * button does depends on the record's ButtonType: value 1 reports a download click and opens the
 * QR-code dialog, passing the same record and this window as its parent.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Volc.data;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.Activity
{
    public partial class ActivityPromote : DialogWindow
    {
        private int? buttontype { get; set; }

        private PetService.Http.Setting.RelatedPopupDataInfo relatedPopupDataInfo { get; set; }
        public ActivityPromote(PetService.Http.Setting.RelatedPopupDataInfo promotePageInfo)
        {
            InitializeComponent();
            ActivityPromoteTitle.Text = promotePageInfo.Title;
            ActivityPromoteSubTitle.Text = promotePageInfo.SubTitle;
            // RelativeOrAbsolute accepts both URI forms; a null ImageUrl makes the Uri constructor
            // throw, and the dialog fails to open.
            ActivityPromoteImage.Source = new BitmapImage(new Uri(promotePageInfo.ImageUrl, UriKind.RelativeOrAbsolute));
            ActivityPromoteButtonText.Text = promotePageInfo.ButtonText;

            buttontype = promotePageInfo.ButtonType;
            relatedPopupDataInfo = promotePageInfo;

            Closed += ActivityPromote_Closed;

            VolcDataRequestManager.Instance.Post(VolcEvents.Promote_Page_Load);
        }

        private void ActivityPromote_Closed(object sender, EventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.Promote_Page_Close);
        }

        private void ActivityPromoteButton_Click(object sender, RoutedEventArgs e)
        {
            // A null ButtonType or any value other than 1 falls through the switch, so the click
            // does nothing.
            switch (buttontype)
            {
                // 下载客户端
                case 1:
                    VolcDataRequestManager.Instance.Post(VolcEvents.Download_APP, new JObject() { ["from"] = "promote_page" });
                    ModalDialogManager.ShowDialog(DialogType.ActivityPromoteQRcode, new PromotePageInfo() 
                    { RelatedPopupData = relatedPopupDataInfo,ParantWindow = this });
                    break;

            }
        }
    }
}
