/*
 * Wraps an asynchronous delegate as a Prism command that disables itself while it runs.
 * ExecuteAsync sets the running flag and raises CanExecuteChanged before awaiting the delegate. It
 * then clears the flag and raises the event again in a finally block, so CanExecute returns false
 * for the whole await, even when the delegate throws. The non-generic form ignores the command
 * parameter, while the generic form casts it to T.
 */
using Prism.Commands;
using System;
using System.Threading.Tasks;

namespace PetDesktopApp.Helper
{
    public class AsyncDelegateCommand : DelegateCommandBase, IAsyncCommand
    {
        public bool _isRunning = false;
        private Func<Task> _executeMethod;

        public AsyncDelegateCommand(Func<Task> executeMethod)
        {
            this._executeMethod = executeMethod;
        }

        /// <summary>
        /// This method is async void, so if the delegate fails, the exception is rethrown on the
        /// calling context after the flag is reset, rather than being returned to any caller.
        /// </summary>
        protected override async void Execute(object parameter)
        {
            await this.ExecuteAsync(parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            return !_isRunning;
        }

        public async Task ExecuteAsync(object parameter)
        {
            try
            {
                this._isRunning = true;
                this.RaiseCanExecuteChanged();
                await this._executeMethod();
            }
            finally
            {
                this._isRunning = false;
                this.RaiseCanExecuteChanged();
            }
        }
    }

    public class AsyncDelegateCommand<T> : DelegateCommandBase, IAsyncCommand
    {
        public bool _isRunning = false;
        private Func<T, Task> _executeMethod;

        public AsyncDelegateCommand(Func<T, Task> executeMethod)
        {
            this._executeMethod = executeMethod;
        }

        protected override async void Execute(object parameter)
        {
            await ExecuteAsync((T)parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            return !_isRunning;
        }

        public async Task ExecuteAsync(object parameter)
        {
            try
            {
                this._isRunning = true;
                this.RaiseCanExecuteChanged();
                await this._executeMethod((T)parameter);
            }
            finally
            {
                this._isRunning = false;
                this.RaiseCanExecuteChanged();
            }
        }
    }
}
