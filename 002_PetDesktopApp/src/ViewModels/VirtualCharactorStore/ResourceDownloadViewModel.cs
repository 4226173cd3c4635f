/*
 * Downloads one resource from url to filePath as soon as the view model is created, showing a
 * whole-number percentage while it runs. On success it closes HostWindow. On failure it shows the
 * error, hides the percentage and reveals the retry button, which runs the same download again
 * through DowndCmd.
 */
using Prism.Mvvm;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Log;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PetDesktopApp.Assets.LanguageSourse;
using System.Security.Cryptography;

namespace PetDesktopApp.ViewModels.VirtualCharactorStore
{
    /// <summary>
    /// 资源下载的 ViewModel
    /// </summary>
    public class ResourceDownloadViewModel : BindableBase
    {
        /// <summary>
        /// 窗口对象 用以关闭窗口
        /// </summary>
        public Window HostWindow { get; set; }

        /// <summary>
        /// Source and target are fixed at construction, and every retry reuses them.
        /// </summary>
        private string url;
        private string filePath;

        private int downadPercent;
        /// <summary>
        /// 当前下载百分比
        /// </summary>
        public int DownadPercent
        {
            get { return downadPercent; }
            set { SetProperty(ref downadPercent, value); }
        }

        private string errorMessage;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { 
                // Changing the message also raises RetryBtnVisibility, which is derived from it.
                SetProperty(ref errorMessage, value);
                RaisePropertyChanged(nameof(RetryBtnVisibility));
            }
        }

        private Visibility downadPercentVisibility;
        /// <summary>
        /// 下载百分比可见性
        /// </summary>
        public Visibility DownadPercentVisibility
        {
            get { return downadPercentVisibility; }
            set { SetProperty(ref downadPercentVisibility, value); }
        }

        /// <summary>
        /// 重试按钮是否可见
        /// </summary>
        public Visibility RetryBtnVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 下载资源命令
        /// </summary>
        public ICommand DowndCmd { get; set; }

        public ResourceDownloadViewModel(string url, string filePath)
        {
            this.url = url;
            this.filePath = filePath;
            // Execute starts the first attempt straight from the constructor.
            DowndCmd = new AsyncDelegateCommand(Donwload);
            DowndCmd.Execute(null);
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        private async Task Donwload()
        {
            try
            {
                // Clearing the error hides the retry button while this attempt runs.
                ErrorMessage = string.Empty;
                DownadPercentVisibility = Visibility.Visible;

                // The token is fresh and never cancelled, so an attempt runs until it completes or
                // fails.
                await CommonHelper.DonwnloadAsync(new CancellationTokenSource().Token, url, filePath, process =>
                {
                    // Progress arrives as a fraction and is truncated, so 0.567 becomes 56.
                    DownadPercent = (int)(process * 100);
                });
                DownadPercent = 100;
                
                //关闭窗口
                HostWindow?.Close();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "下载角色资源失败");
                ErrorMessage = $"下载失败:{ex.Message}";
                // Resets the percentage to 0 and hides it, so only the error and the retry button
                // remain.
                DownadPercent = 0;
                DownadPercentVisibility = Visibility.Collapsed;
            }
        }
    }
}
