namespace PetDesktopApp.Helper.AppWatcher
{
    /// <summary>
    /// 应用进程的监视
    /// </summary>
    public interface IAppWatch
    {
        void Stop();
    }
}
