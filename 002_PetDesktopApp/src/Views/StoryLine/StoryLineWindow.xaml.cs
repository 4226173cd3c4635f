/*
 * Hosts a story web page in a WebView. The constructor picks a server from the open info, builds
 * the page address, logs the opening and hooks Closing. On closing, a story refresh event is
 * published and the WebView is disposed.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.DataReport;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Activity;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Wpf.Ui.Controls;

namespace PetDesktopApp.Views.StoryLine;

/// <summary>
/// StoryLineWindow.xaml 的交互逻辑
/// </summary>
public partial class StoryLineWindow : FluentWindow
{
    public StoryLineWindow(ColdStartViewModel.StoryOpenInfo storyOpenInfo)
    {
        InitializeComponent();
        Uri uri;
        // A non-empty QuestOperationVersion selects the rating story server; otherwise the plain
        // story server is used.
        if (!string.IsNullOrEmpty(storyOpenInfo.QuestOperationVersion))
        {
            uri = new UriBuilder(Config.RatingSTORYTASK_SERVER).Uri;
        }
        else
            uri = new UriBuilder(Config.STORYTASK_SERVER).Uri;
        // Url is appended verbatim as extra query text, so from "home" with Url "id=7" gives
        // server?from=home&id=7.
        WebView.Source = $"{uri.ToString()}?from={storyOpenInfo.from}&{storyOpenInfo.Url}";

        VolcDataRequestManager.Instance.Post(VolcEvents.OPEN_STORY_WINDOW, new JObject { ["from"] = storyOpenInfo.from, ["url"] = storyOpenInfo.Url });
        Closing += StoryLineWindow_Closing;
    }

    private void StoryLineWindow_Closing(object? sender, CancelEventArgs e)
    {
        try
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RefreshCharacterStoryEvent>().Publish();
            WebView.Dispose();
        }catch(Exception ex)
        {
            // Any exception from publishing or disposing is reported to both telemetry sinks and
            // swallowed, so closing still proceeds.
            VolcDataRequestManager.Instance.Post(VolcEvents.WebView_DESTROY_FALIURE, new JObject { ["errormsg"] = ex.ToString() });
            DataReporter.TrackEvent(TrackEvents.Webview2DestroyFailure, new Dictionary<string, object> { { "errormsg", ex.ToString() } });
        }
    }


    private void TitleBar_Loaded(object sender, RoutedEventArgs e)
    {
        this.WindowState = WindowState.Maximized;
    }
}
