/*
 * Popup sized by its caller; once loaded, it fits its main panel to a 1194 by 842 aspect ratio and
 * scales two font sizes by the panel width.
 */
using PetDesktopApp.Control;
using System.Windows;

namespace PetDesktopApp.Views.Set
{
    public partial class NewCharacterPopup : DialogWindow
    {
        public const string SelectedLanguageKey = "SelectedLanguage";

        public NewCharacterPopup(double width, double height)
        {
            InitializeComponent();

            this.Width = width;
            this.Height = height;
            this.Loaded += (d, e) =>
            {
                // A popup narrower than tall fits by width: 597 wide gives 597 * 842 / 1194 = 421
                // high. Otherwise the popup fits by height.
                if (this.Width < this.Height)
                {
                    BigComsPanel.Width = this.Width;
                    BigComsPanel.Height = this.Width * 842 / 1194;
                }
                else
                {
                    BigComsPanel.Height = this.Height;
                    BigComsPanel.Width = this.Height * 1194 / 842;
                }
                ContentPanel.Width = this.Width;
                ContentPanel.Height = this.Height;
                // The fonts scale from a 1194-wide base, so a 597-wide panel gives sizes of 7 and
                // 19.
                Button_addNewCharacter.FontSize = 14 * BigComsPanel.Width / 1194;
                textblock_newcharacter_v.FontSize = 38 * BigComsPanel.Width / 1194;
            };
        }
    }
}
