/*
 * A WPF user control that hosts a browser view made by a resolved web view helper and passes each
 * interface call on to that helper. The constructor creates the browser, places it in RootGrd,
 * pushes the current Background into the helper and subscribes to later Background changes, then
 * initializes the view with one interop object. Setting Source starts navigation. Dispose removes
 * the Background subscription and disposes the helper, so it should be called when the control is
 * discarded.
 */
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.WebViewHelper;
using PetDesktopApp.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// CommonWebviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class CommonWebviewPage : UserControl, Helper.ICommonWebView
    {
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Setting Source navigates at once; the empty default means construction triggers no
        /// navigation.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(CommonWebviewPage), new PropertyMetadata(string.Empty, (s, e) =>
            {
                var comon = s as CommonWebviewPage;
                // A null or empty Source is ignored rather than passed to Uri, which would throw.
                if (string.IsNullOrEmpty(comon.Source)) return;
                // Uri(string) requires an absolute address, so a relative value such as
                // "page.html" throws UriFormatException here.
                comon.Navigate(new Uri(comon.Source), null, null);
            }));

        WebviewHelperBase _Webview2Helper = null;
        public CommonWebviewPage()
        {
            InitializeComponent();

            _Webview2Helper = WebviewHelperBase.Resolve();

            var c = _Webview2Helper.CreateBroswer();

            // The starting Background is pushed now because the value-changed subscription below
            // only reports later changes.
            _Webview2Helper.SetBackground(Background);
            // The descriptor keeps a reference to this control until Dispose removes the same
            // handler through the same lookup.
            var dpd = DependencyPropertyDescriptor.FromProperty(BackgroundProperty, typeof(UserControl));
            dpd?.AddValueChanged(this, OnBackgroundChanged);

            this.RootGrd.Children.Add(c);

            {
                // One interop instance is registered under both script names, so either name
                // reaches the same object and view model.
                var jsbrigeInterop = new WebViewInterop(new ViewModels.VirtualCharactorStore.CharacterDetailViewModel());
                _Webview2Helper.InitWebView(null, new Dictionary<string, object>
                {
                    {"nativeInteropHelper", jsbrigeInterop},
                    {"webBrowserObj", jsbrigeInterop},
                });
            }
        }
        public void SetHookWebResourceRequested(string hookUrlPrefix, Func<string, HookWebRequestResponse> getContentStreamFunc)
        {
            _Webview2Helper.SetHookWebResourceRequested(hookUrlPrefix, getContentStreamFunc);
        }

        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            _Webview2Helper.SetBackground(Background);
        }

        public async Task<bool> CapturePreviewAsync(System.IO.Stream imageStream)
        {
            return await _Webview2Helper.CapturePreviewAsync(imageStream);
        }

        /// <summary>
        /// Being async void, callers cannot await this or catch its exceptions; it returns at the
        /// helper's first await.
        /// </summary>
        public async void ShowDevTools()
        {
            await _Webview2Helper.ShowDevTools();
        }

        public async void SubscribeWebMessageReceive(Action<string> onWebMessageReceived)
        {
            await _Webview2Helper.SubscribeWebMessageReceive(onWebMessageReceived);
        }
        public async Task Reload()
        {
            await _Webview2Helper.Reload();
        }

        public async Task ClearBrowserCache()
        {
            await _Webview2Helper.ClearBrowserCache();
        }

        public async Task WaitForInitialLoadAsync()
        {
            await _Webview2Helper.WaitForInitialLoadAsync();
        }


        #region 数字人交互调用

        /// <summary>
        /// Both callbacks run synchronously on the caller's thread, onNavigated as soon as the
        /// helper's Navigate call returns; use NavigationCompletedSubscribe to act on page
        /// completion.
        /// </summary>
        public void Navigate(Uri url, Action onPreviewNavigate, Action<Helper.ICommonWebView> onNavigated)
        {
            onPreviewNavigate?.Invoke();
            _Webview2Helper.Navigate(url);
            onNavigated?.Invoke(this);
        }

        public void PostWebMessage(string msg, bool IsPostAsJson = false)
        {
            _Webview2Helper.PostWebMessage(msg, IsPostAsJson);
        }

        public void Dispose()
        {
            DependencyPropertyDescriptor.FromProperty(BackgroundProperty, typeof(UserControl))?.RemoveValueChanged(this, OnBackgroundChanged);
            _Webview2Helper.Dispose();
        }

        public string GetCurrentUrl()
        {
            return _Webview2Helper.GetCurrentUrl();
        }

        /// <summary>
        /// Navigates, pauses, then reloads the same helper.
        /// </summary>
        public void ReloadNavigate(Uri uri)
        {
            _Webview2Helper.Navigate(uri);

            // Wait blocks the calling thread, typically the UI thread, for about 100 ms between
            // the navigate and reload calls.
            Task.Run(async () =>
            {
                await Task.Delay(100);
            }).Wait();

            // The returned task is not awaited, so this method returns before the reload finishes.
            _Webview2Helper.Reload();
        }
        public async Task AddScriptToExecuteOnDocumentCreatedAsync(string jsScript)
        {
            await _Webview2Helper.AddScriptToExecuteOnDocumentCreatedAsync(jsScript);
        }

        public void RemoveScriptsToExecuteOnDocumentCreated()
        {
            _Webview2Helper.RemoveScriptsToExecuteOnDocumentCreated();
        }

        /// <summary>
        /// Like the other async void members, completion and failures of the subscription are not
        /// visible to the caller.
        /// </summary>
        public async void NavigationCompletedSubscribe(Action<object, EventArgs> action)
        {
            await _Webview2Helper.NavigationCompletedSubscribe(action);
        }

        public async void NavigationCompletedUnsubscribe()
        {
            await _Webview2Helper.NavigationCompletedUnsubscribe();
        }
        public async void NavigateToString(string navigationtostring)
        {
            await _Webview2Helper.NavigationToString(navigationtostring);
        }
        #endregion
    }
}
