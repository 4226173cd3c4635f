/*
 * Code-behind for the character archive view; it only loads its XAML content.
 */
namespace PetDesktopApp.Views.VirtualCharactorStore
{
    /// <summary>
    /// CharacterArchive.xaml 的交互逻辑
    /// </summary>
    public partial class CharacterArchive
    {
        public CharacterArchive()
        {
            InitializeComponent();
        }
    }
}
