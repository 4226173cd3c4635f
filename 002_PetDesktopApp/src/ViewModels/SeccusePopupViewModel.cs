/*
 * View model for a short-lived popup that shows the content string of a PopupType and closes its
 * window two seconds after the loaded command runs.
 */
using PetDesktopApp.Control;
using Prism.Commands;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PetDesktopApp.ViewModels
{
    public class SeccusePopupViewModel : ValidatableBindableBase
    {
        private Window window;
        private string popupText;
        private ICommand onsuccuspopuploadedcmd;

        public string PopupText { get => popupText; set => this.SetProperty(ref popupText, value); }
        public ICommand OnSuccusePopupLoadedCmd { get => onsuccuspopuploadedcmd; set => onsuccuspopuploadedcmd = value; }

        public SeccusePopupViewModel(PopupType popuptype, Window wnd)
        {
            window = wnd;
            PopupText = popuptype.PopupContentType;
            OnSuccusePopupLoadedCmd= new DelegateCommand<Window>(SuccessPopupLoad);
        }
        public async void SuccessPopupLoad(Window wnd)
        {
            
            await Task.Delay(2000);
            // Closes the window captured in the constructor; the wnd parameter is ignored.
            window.Close();
        }

    }
}
