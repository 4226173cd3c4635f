/*
 * Shows a QR-code image taken from the popup record's ButtonData, which is read as an image URI.
 * It reports load and close under the same telemetry event names as the promotion dialog.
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
    public partial class ActivityPromoteQRcode : DialogWindow
    {  
        public ActivityPromoteQRcode(PetService.Http.Setting.RelatedPopupDataInfo promotePageInfo)
        {
            InitializeComponent();
            ActivityPromoteQRcodeCode.Source = new BitmapImage(new Uri(promotePageInfo.ButtonData, UriKind.RelativeOrAbsolute));
            Closed += ActivityPromoteQRcode_Closed;

            VolcDataRequestManager.Instance.Post(VolcEvents.Promote_Page_Load);
        }

        private void ActivityPromoteQRcode_Closed(object sender, EventArgs e)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.Promote_Page_Close);
        }

    }
}
