/*
 * Shows the character store page in a WebView2 and exposes a COM-visible interop object to its
 * scripts. Through that object the page reads the token and request headers, applies characters,
 * navigates to owned characters or logs out via the view model and event bus. The WebView is set
 * up asynchronously on Initialized, and the page source is assigned only after the host object is
 * registered.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetService.Http;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Views.VirtualCharactorStore;

/// <summary>
/// WebView2 host objects must be COM-visible; AutoDual exposes these methods for script calls.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public class CharacterStoreWebViewInterop
{
    private CharacterDetailViewModel vm;
    private Window wnd;
    public CharacterStoreWebViewInterop(Window wnd, CharacterDetailViewModel vm)
    {
        this.wnd = wnd;
        this.vm = vm;
    }
    public void NavigationToMyCharaters(long characterId)
    {
     
        // Non-positive ids are passed as null, so 0 becomes null while 12 stays 12.
        vm?.EnterCharacterStoreCmd.Execute(characterId > 0 ? characterId : null);
    }

    public string GetUserToken()
    {
        return Global.Token;
    }

    public string GetHeader()
    {
        return JsonConvert.SerializeObject(AuthorizeManager.Instance.GetCommonHeader());
    }

    public void Logout(string msg)
    {
        // The window is closed before the logout event carries the message to subscribers.
        wnd.Close();
        Global.Container.Resolve<IEventAggregator>().GetEvent<Helper.EventBus.LogOutEvent>().Publish(msg);
    }
    public async void UserCharacter(int id)
    {
        vm.ApplyCharactor(id, null);
    }
}

/// <summary>
/// CharacterDetail.xaml 的交互逻辑
/// </summary>
public partial class CharacterDetail : DialogWindow
{

    public CharacterDetail()
    {
        InitializeComponent();
    }

    private async void CharacterStoreWebView_Initialized(object sender, EventArgs e)
    {
        var webview = sender as WebView2;
        //页面加载跨域,衍生问题FX_RM_UNEXPECTED_CLR_EXCEPTION
        var browserArgs = "--disable-web-security";
        var env = await CoreWebView2Environment.CreateAsync(null, null, new CoreWebView2EnvironmentOptions(browserArgs));
        await webview.EnsureCoreWebView2Async(env);

        // The view model receives the WebView only when DataContext is a CharacterDetailViewModel.
        if ((this.DataContext as CharacterDetailViewModel) is { } vm)
        {
            vm.webview = webview;
        }
        webview.CoreWebView2.AddHostObjectToScript("nativeInteropHelper", new CharacterStoreWebViewInterop(this, this.DataContext as CharacterDetailViewModel));
  
        webview.CoreWebView2.ContextMenuRequested += (x, e) =>
        {
            e.Handled = true;
        };

        webview.Source = Config.CHARACTER_STORE_SERVE;
    }
}
