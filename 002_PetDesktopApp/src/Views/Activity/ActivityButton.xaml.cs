/*
 * A user control for an activity entry button. It shows a tooltip only while the button is
 * disabled and passes clicks to a callback set by the caller. Both the IsEnabled change callback
 * and the DisableDesc setter call UpdateTooltip, so the tooltip always matches the latest of the
 * two values. The PurchaseLimitInfo built in the constructor keeps a reference to its owning
 * button, and its setters write directly into the button's named PurchaseLimitTb and
 * PurchaseLimitBor elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.Activity
{
    /// <summary>
    /// ActivityButton.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityButton : UserControl
    {
        public ActivityButton()
        {
            // This must run before anything touches BtnBorder, PurchaseLimitTb or
            // PurchaseLimitBor, because it creates them from the XAML.
            InitializeComponent();

            this.PurchaseLimit = new PurchaseLimitInfo(this);
        }

        /// <summary>
        /// The default is true, so a new button shows no tooltip. Every later change to the value
        /// goes through OnIsEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
       DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ActivityButton), new PropertyMetadata(true, OnIsEnabledChanged));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Any sender that is not an ActivityButton is ignored. Otherwise the tooltip is recomputed
        /// from the new IsEnabled value.
        /// </summary>
        public static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as ActivityButton;
            if (button == null)
            {
                return;
            }
            
            button.UpdateTooltip();
        }

        public string NormalImage { get; set; }
        public string HoverImage { get; set; }
        public string DisableImage { get; set; }

        public PurchaseLimitInfo PurchaseLimit { get; set; }
        public Action<ActivityButton>? OnClickCallback { get; set; }

        private string? disableDesc;
        /// <summary>
        /// The value is stored even while the button is enabled, and it only appears once IsEnabled
        /// becomes false.
        /// </summary>
        public string? DisableDesc
        {
            get => disableDesc;
            set
            {
                disableDesc = value;
                UpdateTooltip();
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The button passes itself to the callback, so one handler can serve many buttons. If
            // no callback is set, a click does nothing.
            OnClickCallback?.Invoke(this);
        }

        private void UpdateTooltip()
        {
            // When enabled, the tooltip is null and so removed. When disabled, it is DisableDesc,
            // which may itself be null, leaving no tooltip.
            this.BtnBorder.ToolTip = this.IsEnabled ? null : this.DisableDesc;
        }

        /// <summary>
        /// Holds purchase-limit state for its parent button and pushes each change straight into
        /// the parent's visual elements.
        /// </summary>
        public class PurchaseLimitInfo
        {
            private ActivityButton parentActivityButton;
            public PurchaseLimitInfo(ActivityButton parentActivityButton)
            {
                this.parentActivityButton = parentActivityButton;
            }

            bool isPurchaseLimit = false;
            public bool IsPurchaseLimit
            {
                get => isPurchaseLimit;
                set
                {
                    isPurchaseLimit = value;
                    // This only shows or collapses the text block and does not recompute its text.
                    // The text is refreshed only by the two counter setters, so set this first:
                    // text computed while the value was false is empty.
                    parentActivityButton.PurchaseLimitTb.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            int purchaseLimitTimes = 0;
            public int PurchaseLimitTimes
            {
                get => purchaseLimitTimes;
                set
                {
                    purchaseLimitTimes = value;
                    parentActivityButton.PurchaseLimitTb.Text = this.PurchaseLimitText;
                }
            }

            int purchaseLeftTimes = 0;
            public int PurchaseLeftTimes
            {
                get => purchaseLeftTimes;
                set
                {
                    purchaseLeftTimes = value;
                    // Example: with IsPurchaseLimit true and this set to 3, the text block shows
                    // LimitPayText with "{0}" replaced by "3".
                    parentActivityButton.PurchaseLimitTb.Text = this.PurchaseLimitText;
                }
            }

            private string PurchaseLimitText
            {
                get
                {
                    // This returns empty while there is no limit, so the counter setters clear the
                    // text in that case.
                    if (this.IsPurchaseLimit == false) return string.Empty;
                    else return Assets.LanguageSourse.Language.LimitPayText.Replace("{0}", PurchaseLeftTimes.ToString());
                }
            }

            string purchaseLimitBkImage;
            public string PurchaseLimitBkImage
            {
                get => purchaseLimitBkImage;
                set
                {
                    purchaseLimitBkImage = value;
                    // The path is read as relative or absolute. A null value makes the Uri
                    // constructor throw before the background changes.
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(value, UriKind.RelativeOrAbsolute);
                    bitmap.EndInit();
                    parentActivityButton.PurchaseLimitBor.Background = new System.Windows.Media.ImageBrush(bitmap);
                }
            }

        }
    }
}
