/*
 * Redeem-code page that binds to the settings view model and picks the rules text by region: the
 * _D resource when Config.AREA is "cn", the _H resource for any other value.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// RedeemCodePage.xaml 的交互逻辑
    /// </summary>
    public partial class RedeemCodePage : Page
    {
        public RedeemCodePage()
        {
            InitializeComponent();
            DataContext = Global.Container.Resolve<ViewModels.Set.SetViewModel>();
            // The comparison is exact and case-sensitive, so a value such as "CN" gets the
            // international text.
            if (PetDesktopApp.Helper.Config.AREA == "cn")//国内区域
            {
                RedemptionRulesDesc.Text = Assets.LanguageSourse.Language.redemption_rules_desc_D;
            }
            else//国际区域
            {
                RedemptionRulesDesc.Text = Assets.LanguageSourse.Language.redemption_rules_desc_H;
            }
        }
    }


           
}
