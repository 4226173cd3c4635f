/*
 * Pairs a window with a content string; SeccusePopupViewModel shows that string as its popup text
 * and does not use the window.
 */
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Views;
using System.Windows;

namespace PetDesktopApp.ViewModels
{
    public class PopupType
    {
        private Window wd;
        private string popupContentType;

        public Window window { get => wd; set => wd = value; }

        public string PopupContentType { get => popupContentType; set => popupContentType = value; }
    }
}
