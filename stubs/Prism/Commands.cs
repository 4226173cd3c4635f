// Stand-in for the Prism package (Prism.Commands): not the real library.
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext _context = SynchronizationContext.Current;

    public event EventHandler CanExecuteChanged;

    /// <summary>Raises CanExecuteChanged on the context the command was created on.</summary>
    public void RaiseCanExecuteChanged()
    {
        if (_context != null && _context != SynchronizationContext.Current)
        {
            _context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        }
        else
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    protected abstract void Execute(object parameter);

    protected abstract bool CanExecute(object parameter);

    void ICommand.Execute(object parameter) => Execute(parameter);

    bool ICommand.CanExecute(object parameter) => CanExecute(parameter);
}

public class DelegateCommand : DelegateCommandBase
{
    private readonly Action _executeMethod;

    public DelegateCommand(Action executeMethod) => _executeMethod = executeMethod;

    protected override void Execute(object parameter) => _executeMethod();

    /// <summary>
    /// Always true, because this stub takes no canExecute delegate, unlike Prism's DelegateCommand.
    /// </summary>
    protected override bool CanExecute(object parameter) => true;
}

public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> _executeMethod;

    public DelegateCommand(Action<T> executeMethod) => _executeMethod = executeMethod;

    protected override void Execute(object parameter) => _executeMethod((T)parameter);

    protected override bool CanExecute(object parameter) => true;
}
