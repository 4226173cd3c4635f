/*
 * Dialog that takes one dragged-in file and puts its path in the FilePath text box. Drag-enter
 * tints the drop rectangle and allows a copy effect only when file-drop data is present. The drop
 * handler first reports the drag, then checks that exactly one existing file was dropped. Any
 * other case is logged, and for a wrong count or a missing file a localized message box is also
 * shown.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Volc.data;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// InstallationLocationPopup.xaml 的交互逻辑
    /// </summary>
    public partial class InstallationLocationPopup : Control.DialogWindow
    {
        public InstallationLocationPopup()
        {
            InitializeComponent();
            // Without AllowDrop the window does not take part in drag and drop, so the drag
            // handlers below would not run.
            this.AllowDrop = true;
            Loaded += InstallationLocationPopup_Loaded;
        }

        private void InstallationLocationPopup_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void File_DragEnter(object sender, DragEventArgs e)
        {
            // ConvertFromString returns an object, so the as-cast to Color? falls back to
            // Transparent if no Color comes back.
            FileRectangle.Fill = new SolidColorBrush(ColorConverter.ConvertFromString("#313442") as System.Windows.Media.Color? ?? Colors.Transparent);

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void File_Drop(object sender, DragEventArgs e)
        {
            // Posted before any checks, so the drag is recorded even when the drop is then
            // rejected or throws.
            VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_ADD_FILE, new JObject()
            {
                { "mode", "Drag"}
            });
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

                    // Several paths, for example two files or a file and a folder, go to the
                    // multiple-files branch.
                    if (filePaths.Length == 1)
                    {
                        string filePath = filePaths[0];

                        // File.Exists is false for directories, so a single dropped folder also
                        // gets the cannot-be-detected message.
                        if (System.IO.File.Exists(filePath))
                        {
                            Helper.Log.LogUtil.LogInfo("Dropped file path: " + filePath, true);

                            this.FilePath.Text = filePath;
                        }
                        else
                        {
                            Helper.Log.LogUtil.LogError("Drag " + filePath + " file does not exist.");
                            Control.DialogMessageBox.Show(Assets.LanguageSourse.Language.TheStartupFileCannotBeDetectedSoPleaseConfirmAndReEnterIt, "", MessageBoxButton.OK, 350, true);
                        }
                    }
                    else
                    {
                        Helper.Log.LogUtil.LogError($"Drag{string.Join(";", filePaths)} Contains multiple files");
                        Control.DialogMessageBox.Show(Assets.LanguageSourse.Language.PleaseEnterAStartupFileOrGameShortcut, "", MessageBoxButton.OK, 350, true);
                    }
                }
                else
                {
                    Helper.Log.LogUtil.LogError("Dragged data does not contain files");
                }
            }
            catch (Exception ex)
            {
                // Failures while reading the drop data are only logged; the user sees no message.
                Helper.Log.LogUtil.LogError("Dragged Error:" + ex.ToString());
            }
        }
    }
}
