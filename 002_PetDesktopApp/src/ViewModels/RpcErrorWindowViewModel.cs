/*
 * View model for an error dialog that holds a message and a confirm command. The command sets
 * ExitModel to Confirm and closes the window passed as its parameter, so callers can read
 * ExitModel after the dialog closes.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;

namespace PetDesktopApp.ViewModels {
    public class RpcErrorWindowViewModel : BindableBase {
        private PetDesktopApp.Domain.Model.ExitModel exitModel;
        private string message;
        private ICommand confirCmd;
        public PetDesktopApp.Domain.Model.ExitModel ExitModel { get => exitModel; set => exitModel = value; }
        public string Message { get => message; set => message = value; }
        public ICommand ConfirCmd { get => confirCmd; set => confirCmd = value; }
        public RpcErrorWindowViewModel() {
            ConfirCmd = new DelegateCommand<Window>(new Action<Window>(this.OnConfirCmd));
        }
        private void OnConfirCmd(Window window) {
            ExitModel = PetDesktopApp.Domain.Model.ExitModel.Confirm;
            // The binding must pass the dialog window as the command parameter; a null parameter
            // throws here.
            window.Close();
        }
    }
}
