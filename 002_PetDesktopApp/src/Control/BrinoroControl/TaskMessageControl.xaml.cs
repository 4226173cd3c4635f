/*
 * A user control whose constructor only loads its XAML-defined layout; the code-behind adds no
 * logic, state or event handling.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Helper.EventBus;
using System.Windows;
using System.Windows.Controls;
namespace PetDesktopApp.Control.BrinoroControl
{
    /// <summary>
    /// 任务完成进度条
    /// </summary>
    public partial class TaskMessageControl : UserControl
    {
        public TaskMessageControl()
        {
            InitializeComponent();
       }

      
    }

   

   
}
