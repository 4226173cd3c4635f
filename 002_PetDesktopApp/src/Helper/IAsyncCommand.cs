namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 可被等待执行完成的命令
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Unlike ICommand.Execute, callers can await completion and observe exceptions.
        /// </summary>
        Task ExecuteAsync(object parameter);
    }
}
