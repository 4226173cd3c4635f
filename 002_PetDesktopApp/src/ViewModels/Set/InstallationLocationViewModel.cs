/*
 * Backs a window where the user picks a game's executable, shortcut or internet-shortcut file and
 * stores that path against a game id in the local database. AddFile fills FilePath from a file
 * dialog. SavePath and SavePathAndGoing then run on a background task: they resolve .lnk and .url
 * files to a target through GetExeFileDir and pass the result to AddGameToLocalDataBase, and the
 * second command also launches the game. The window in wnd is closed by either save command or by
 * a CloseInstallationLocationWindow event, and the close command drops that event subscription.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Database;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Game;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PetDesktopApp.ViewModels.Set
{
    public class InstallationLocationViewModel : BindableBase
    {
        /// <summary>
        /// The constructor sets this and the loaded command may replace it; SavePath,
        /// SavePathAndGoing and WindowClose all call Close on it, so it must be set by then.
        /// </summary>
        public Window wnd;

        #region UI界面生成与设置

        /// <summary>
        /// 添加按钮使用
        /// </summary>
        public ICommand AddFileCmd { get; set; }
        public ICommand SavePathCmd { get; set; }
        public ICommand SavePathAndGoingCmd { get; set; }
        public ICommand OnInstallationLocationWindowLoadedCmd { get; set; }
        public ICommand InstallationLocationOnCloseCmd { get; set; }
        /// <summary>
        /// SetProperty raises change notification so the bound view shows the picked path; the save
        /// commands read this value later from a background task.
        /// </summary>
        private string _filepath;
        public string FilePath
        {
            get { return _filepath; }
            set
            {
                SetProperty(ref _filepath, value);
            }
        }

        private int _gameid;
        public int GameId
        {
            get { return _gameid; }
            set
            {
                SetProperty(ref _gameid, value);
            }
        }

        public string ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator
        {
            get
            {
                // The tx_mascot channel always gets the _Txj text; other channels get _D when AREA
                // is "cn" and _H for any other area.
                if (Config.ProductType== Config.ProductChannel.tx_mascot)
                {
                    return Language.ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_Txj;
                }
                return Config.AREA == "cn" ? Language.ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_D
                    : Language.ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_H;
            }
        }

        public InstallationLocationViewModel(int gameid, Window wnd)
        {
            GameId = gameid;
            AddFileCmd = new DelegateCommand(this.AddFile);
            SavePathCmd = new DelegateCommand(this.SavePath);
            SavePathAndGoingCmd = new DelegateCommand(this.SavePathAndGoing);
            // The view passes its own window on load, overwriting the one given to the
            // constructor.
            OnInstallationLocationWindowLoadedCmd = new DelegateCommand<Window>((d) => { this.wnd = d; });
            InstallationLocationOnCloseCmd = new DelegateCommand(this.InstallationLocationOnClose);

            // UIThread delivery makes WindowClose run on the UI thread; if no container or
            // aggregator resolves, nothing subscribes and the event has no effect.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<CloseInstallationLocationWindow>()?.Subscribe(WindowClose, ThreadOption.UIThread);
            this.wnd = wnd;
        }

        #endregion

        /// <summary>
        /// UI界面添加按钮：点击弹出文件资源管理器，选择对应文件，返回文件路径
        /// </summary>
        public void AddFile()
        {
            // DereferenceLinks is false so picking a .lnk yields the shortcut's own path, leaving
            // target resolution to GetExeFileDir at save time.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "All files (*.*)|*.*|Executable files (*.exe)|*.exe|Shortcut files (*.lnk)|*.lnk|Internet Shortcut (*.url)|*.url",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                DereferenceLinks = false
            };
            var re = openFileDialog.ShowDialog();
            // Posted after the dialog returns, whether or not a file was chosen.
            VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_ADD_FILE, new JObject
            {
                ["mode"] = "Add Button"
            });
            // ShowDialog returns a nullable bool; cancelling gives false, and FilePath keeps its
            // previous value.
            if (re == true)
            {
                string addfilepath = openFileDialog.FileName;
                FilePath = addfilepath;
                LogUtil.LogInfo("Selected file path: " + addfilepath);
            }
            else
            {
                LogUtil.LogWarning("Add Button user not choose file to open");
            }
        }

        /// <summary>
        /// 保存所选游戏路径到本地数据库，并关闭窗口。
        /// </summary>
        public void SavePath()
        {
            // The window closes right after this task is queued, without waiting, so insert
            // failures only reach the log.
            Task.Run(() =>
            {
                try
                {
                    LogUtil.LogInfo("game library save file");
                    if (string.IsNullOrEmpty(FilePath))
                    {
                        LogUtil.LogInfo("save path cant null");
                        return;
                    }
                    // Lowercasing lets ".LNK" match; for example "Foo.lnk" is resolved to its
                    // target, while "Foo.exe" is stored as picked.
                    if (Path.GetExtension(FilePath).ToLower() == ".url" || Path.GetExtension(FilePath).ToLower() == ".lnk")
                    {
                        var PathDir = GetExeFileDir(GameId, FilePath);
                        AddGameToLocalDataBase(GameId, PathDir);
                    }
                    else
                    {
                        AddGameToLocalDataBase(GameId, FilePath);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogError(ex, "SavePath Function Error");
                }
            });
            // Runs whether or not the path was empty.
            wnd.Close();
        }


        /// <summary>
        /// 保存所选游戏路径到本地数据库并打开游戏，然后关闭窗口。
        /// </summary>
        public void SavePathAndGoing()
        {
            Task.Run(() =>
            {
                try
                {
                    LogUtil.LogInfo("game library save file");
                    if (string.IsNullOrEmpty(FilePath))
                    {
                        LogUtil.LogInfo("save path cant null");
                        return;
                    }
                    if (Path.GetExtension(FilePath).ToLower() == ".url" || Path.GetExtension(FilePath).ToLower() == ".lnk")
                    {
                        var PathDir = GetExeFileDir(GameId, FilePath);
                        AddGameToLocalDataBase(GameId, PathDir);
                    }
                    else
                    {
                        AddGameToLocalDataBase(GameId, FilePath);
                    }
                    // Launches with FilePath, which for a shortcut is the shortcut file rather
                    // than the resolved target, and runs even when the insert returned false.
                    GameStart.OpenGameProcess(GameId, FilePath);
                }
                catch (Exception ex)
                {
                    LogUtil.LogError("open From LocalDate Error:" + ex.ToString());
                }
            });
            wnd.Close();
        }

        /// <summary>
        /// 获取快捷方式的路径
        /// </summary>
        /// <param name="shortcutFilename"></param>
        /// <returns></returns>
        public string GetExeFileDir(int gameid, string shortcutFilename)
        {
            // Declared outside the try so the finally block can release the COM object on every
            // exit path.
            dynamic shell = null;
            try
            {
                if (string.IsNullOrEmpty(shortcutFilename))
                {
                    LogUtil.LogError($"GameId:{gameid}, shortcutFilename:{shortcutFilename} is NullOrEmpty");
                    return string.Empty;
                }
                // Returning empty here makes AddGameToLocalDataBase fall back to storing FilePath
                // itself.
                if (!File.Exists(shortcutFilename))
                {
                    LogUtil.LogError($"The {shortcutFilename} file does not exist.");
                    return string.Empty;
                }
                // WScript.Shell is created by late binding through dynamic; CreateShortcut opens
                // the existing file and TargetPath reads its stored target.
                Type shellType = Type.GetTypeFromProgID("WScript.Shell");
                shell = Activator.CreateInstance(shellType);
                dynamic shortcut = shell.CreateShortcut(shortcutFilename);
                LogUtil.LogInfo($"get gamepath ,gameid:{gameid}");
                return shortcut.TargetPath;

            }
            catch (Exception ex)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_GET_FILEPATH_FAILURE, new JObject { ["errormessage"] = ex.ToString() });
                LogUtil.LogError($"GameId:{gameid} Shortcut file not found." + shortcutFilename);
                // On any COM failure the shortcut path itself is returned, so the caller still
                // stores a usable path.
                return shortcutFilename;
            }
            finally
            {
                //For 进程不会因为应用程序关闭而自动结束。使用Marshal.FinalReleaseComObject明确释放COM对象
                if (shell != null)
                {
                    Marshal.FinalReleaseComObject(shell);
                }
            }
        }

        /// <summary>
        /// 添加游戏路径到数据库
        /// </summary>
        /// <param name="gameid"></param>
        /// <param name="filepath"></param>
        public void AddGameToLocalDataBase(int gameid, string filepath)
        {
            // An empty filepath, such as an empty result from GetExeFileDir, falls back to the
            // FilePath property; when the insert returns false nothing is logged.
            var flag = false;
            if (!string.IsNullOrEmpty(filepath))
            {
                flag = DatabaseHelper.DataBaseInsert(gameid, filepath);
            }
            else
            {
                flag = DatabaseHelper.DataBaseInsert(gameid, FilePath);
            }
            if (flag)
            {
                LogUtil.LogInfo($"Save Game LocalData gameid:{gameid}");
            }
        }

        public void InstallationLocationOnClose()
        {
            // Pairs with the constructor's Subscribe so a later close event does not call
            // WindowClose on a window that is already closed.
            ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<CloseInstallationLocationWindow>()?.Unsubscribe(WindowClose);
        }

        /// <summary>
        /// Invoked by the event aggregator on the UI thread, which Close requires.
        /// </summary>
        public void WindowClose()
        {
            wnd.Close();
        }
    }

}
