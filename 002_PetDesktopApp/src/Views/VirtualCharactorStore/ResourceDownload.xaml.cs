/*
 * Code-behind for the resource download dialog; it only loads its XAML content and adds no logic
 * of its own.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using System.Windows;

namespace PetDesktopApp.Views.VirtualCharactorStore;

/// <summary>
/// ResourceDownload.xaml 的交互逻辑
/// </summary>
public partial class ResourceDownload : DialogWindow
{
    public ResourceDownload()
    {
        InitializeComponent();
    }
}
