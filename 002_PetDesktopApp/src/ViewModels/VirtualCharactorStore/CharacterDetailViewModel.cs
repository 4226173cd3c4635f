/*
 * Backs the character detail and store window. It loads the character list from the service into
 * Characters, tracks the selected character, plays that character's voice clip, and handles
 * unsubscribe, download and use requests. Selecting a character resets playback and progress and
 * replaces the CharacterVoicePlayer. That player opens its audio on a background task, and each of
 * its public calls waits for that task first. Use requests are posted as JSON to the hosted
 * WebView2 page and remembered in lastSelectCharacterId, and DownloadFileAsync compares against
 * that id to apply the character once its file arrives. Per-character download progress lives in
 * downloadTasks, which also decides whether the use button is enabled.
 */
using Microsoft.Web.WebView2.Core;
using NAudio.Wave;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetService.Http.Character;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Unity.Lifetime;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Linq;
using System.Windows.Resources;
using System.Reflection;
using PetDesktopApp.Helper.Live2D;
using static System.Net.Mime.MediaTypeNames;
using Microsoft.Web.WebView2.Wpf;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;
using System.Text.Json;
using System.Text.Json.Nodes;
using PetService.Http;

namespace PetDesktopApp.ViewModels.VirtualCharactorStore
{
    /// <summary>
    /// Progress record for one character's download, stored in downloadTasks by character id.
    /// DownloadPercent is a fraction where 1 means finished, as UseBtnEnable checks, and the token
    /// lets OnClose cancel the download.
    /// </summary>
    public class DownloadTsk
    {
        /// <summary>
        /// 角色id
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// 下载百分比
        /// </summary>
        public double DownloadPercent { get; set; }

        /// <summary>
        /// 取消下载的 token
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; }
    }

    /// <summary>
    /// 角色声音的播放器
    /// </summary>
    public class CharacterVoicePlayer:IDisposable
    {
        /// <summary>
        /// Completes when the background open of the reader and device has ended, whether it
        /// succeeded or not. Every public method waits on it before touching the two fields below,
        /// which only this task assigns.
        /// </summary>
        private Task? initTask;
        private WaveOutEvent? curOutputDevice;
        private MediaFoundationReader? waveProvider;

        //是否终止播放
        private CancellationTokenSource? cancellTokenSource;

        /// <summary>
        /// Returns at once, because the reader and output device are created on a thread-pool task.
        /// deviceId is passed unchanged to WaveOutEvent.DeviceNumber.
        /// </summary>
        public CharacterVoicePlayer(int deviceId, string voiceUrl)
        {
            //用异步任务开始进行重型操作
            initTask = Task.Run(() =>
            {
                // A failure here is only traced, which leaves the fields null. The task itself
                // still completes normally.
                try
                {
                    waveProvider = new MediaFoundationReader(voiceUrl);
                    curOutputDevice = new WaveOutEvent()
                    {
                        DeviceNumber = deviceId
                    };
                    // Init binds the reader to the device, so Play can start output without
                    // further setup.
                    curOutputDevice.Init(waveProvider);
                }
                catch (Exception ex)
                {
                    //若声音设备打开失败，不影响正常使用
                    Trace.WriteLine(ex);
                }
            });
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <param name="playEndAction">当整段音频播放完毕时的回调</param>
        public async void Play(Action playEndAction)
        {
            // Cancels the source left by an earlier Play, Pause or Dispose, then stores a fresh
            // one in the shared field. The checks below read that field, so Pause and Dispose stop
            // this call by cancelling it.
            cancellTokenSource?.Cancel();

            cancellTokenSource = new CancellationTokenSource();
            
            //播放前检查初始化加载
            if (initTask.Status != TaskStatus.RanToCompletion)
            {
                // Blocks the calling thread, rather than awaiting, until the background open has
                // finished.
                initTask.Wait();
            }

            // Checked again because Pause or Dispose may have cancelled the token while this call
            // was waiting.
            if(cancellTokenSource.IsCancellationRequested)
            {
                return;
            }
            //重播
            if (curOutputDevice.PlaybackState == PlaybackState.Stopped)
            {
                // A stopped device means the clip has ended or has never played, so the reader is
                // rewound to replay from the start. After Pause the state is Paused, so playback
                // resumes where it left off.
                waveProvider.Position = 0;
            }

            if (cancellTokenSource.IsCancellationRequested)
            {
                return;
            }
            //开始播放
            curOutputDevice.Play();
            // Polls every 200 ms. The loop ends when the device reports Stopped, which
            // WaveOutEvent does once the reader has no more data.
            while(curOutputDevice.PlaybackState != PlaybackState.Stopped)
            {
                // Pause and Dispose cancel the token, so a paused or disposed clip leaves here and
                // never calls playEndAction.
                if (cancellTokenSource.IsCancellationRequested)
                {
                    return;
                }
                await Task.Delay(200);
            }

            if (cancellTokenSource.IsCancellationRequested)
            {
                return;
            }

            // Reached only after the clip has played through without being cancelled. The view
            // model passes a callback that clears IsPlaying.
            playEndAction.Invoke();
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsPlaying()
        {
            //播放前检查初始化加载
            if (initTask.Status != TaskStatus.RanToCompletion)
            {
                // Awaiting instead of blocking lets the caller's thread continue until the device
                // exists.
                await initTask;
            }
            return curOutputDevice.PlaybackState == PlaybackState.Playing;
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public async void Pause()
        {
            // Cancelling first makes a running Play loop return at its next poll. A paused device
            // never reports Stopped, so without this the loop would keep waiting.
            cancellTokenSource?.Cancel();

            //播放前检查初始化加载
            if (initTask.Status != TaskStatus.RanToCompletion)
            {
                await initTask;
            }
            curOutputDevice.Pause();
        }

        /// <summary>
        /// Being async void, this returns before anything is released. The device and reader are
        /// disposed on a thread-pool task only after the background open has ended, so they are not
        /// released while still being created.
        /// </summary>
        public async void Dispose()
        {
            cancellTokenSource?.Cancel();

            //等待initTask完成后执行释放
            if (initTask.Status != TaskStatus.RanToCompletion)
            {
                await initTask;
            }
            await Task.Run(() =>
            {
                try
                {
                    curOutputDevice?.Dispose();
                    waveProvider?.Dispose();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            });
        }
    }

    public class CharacterDetailViewModel : BindableBase
    {
        /// <summary>
        /// Window handed over by OnWindowLoaded. It is recoloured by the store toggle and closed on
        /// LogOutEvent.
        /// </summary>
        private Window wnd;
        /// <summary>
        /// Download progress keyed by character id. An entry whose percent is not 1 disables the
        /// use button, and entries are removed only when a download fails.
        /// </summary>
        private Dictionary<int, DownloadTsk> downloadTasks = new();
        private ObservableCollection<CharactorInfoEx> characters = new ObservableCollection<CharactorInfoEx>();

        /// <summary>
        /// Voice player for the selected character, replaced on each selection change and disposed
        /// in OnClose.
        /// </summary>
        private CharacterVoicePlayer player;
        private int outAudioDeviceId;

#pragma warning disable CS8618
        /// <summary>
        /// Set from outside this class. DownloadAndUse posts use requests to its page, and nothing
        /// is posted while it is null.
        /// </summary>
        public WebView2? webview;
#pragma warning restore CS8618

        public ObservableCollection<CharactorInfoEx> Characters
        {
            get { return characters; }
            set { SetProperty(ref characters, value); }
        }

        /// <summary>
        /// 记录上次选中的角色
        /// </summary>
        private int lastSelectCharacterId = -1;

        /// <summary>
        /// 记录当前选中的角色
        /// </summary>
        private CharactorInfoEx selectCharactor;
        public CharactorInfoEx SelectCharactor
        {
            get { return selectCharactor; }
            set
            {
                // The backing field is set first, so the button properties and the new player
                // below read the new character.
                SetProperty(ref selectCharactor, value);
                // Each selection starts with playback shown as stopped and progress at 0, even if
                // a download for the new character is still running; its next progress report
                // updates the bar.
                IsPlaying = false;
                DownloadingProcess = 0;

                ChangeTheme();

                RaisePropertyChanged(nameof(UseBtntext));
                RaisePropertyChanged(nameof(UseBtnEnable));
                //切换声音播放器
                player?.Dispose();
                // Disposing the old player cancels its playback loop. A null selection creates no
                // new player.
                if (selectCharactor != null)
                {
                    player = new CharacterVoicePlayer(outAudioDeviceId, selectCharactor.VoiceUrl);
                }
            }
        }

        private bool isPlaying;
        /// <summary>
        /// 语音是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            set { SetProperty(ref isPlaying, value); }
        }

        private double downloadingProcess;
        /// <summary>
        /// 下载进度
        /// </summary>
        public double DownloadingProcess
        {
            get { return downloadingProcess; }
            set { SetProperty(ref downloadingProcess, value); }
        }

        /// <summary>
        /// 切换按钮话术
        /// </summary>
        public string UseBtntext
        {
            // No selection and the NoExist and Exit states all show use_roles. Only Using shows
            // in_use, and any other state yields an empty label.
            get
            {
                if (selectCharactor == null)
                {
                    return PetDesktopApp.Assets.LanguageSourse.Language.use_roles;
                }

                switch (selectCharactor.CharactorState)
                {
                    case CharactorState.NoExist:
                        return PetDesktopApp.Assets.LanguageSourse.Language.use_roles;
                    case CharactorState.Exit:
                        return PetDesktopApp.Assets.LanguageSourse.Language.use_roles;
                    case CharactorState.Using:
                        return PetDesktopApp.Assets.LanguageSourse.Language.in_use;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// 切换按钮的是否能够点击
        /// </summary>
        public bool UseBtnEnable
        {
            // Checks run in order, and the first match disables the button: no selection, the
            // selection already in use globally, a download for it still below 1, or it being the
            // character last requested through DownloadAndUse while in Exit or Using. For example,
            // after DownloadAndUse(5), character 5 in state Exit stays disabled until another
            // character is requested.
            get
            {
                if (selectCharactor == null)
                {
                    return false;
                }
                
                if(Global.CurrentCharaterId == selectCharactor.CharacterId)
                {
                    return false;
                }
                
                if(downloadTasks.ContainsKey(selectCharactor.CharacterId) && downloadTasks[selectCharactor.CharacterId].DownloadPercent != 1)
                {
                    return false;
                }

                if(lastSelectCharacterId == selectCharactor.CharacterId)
                {
                    if(selectCharactor.CharactorState == CharactorState.Exit || 
                        selectCharactor.CharactorState == CharactorState.Using)
                    {
                        return false;
                    }
                }
                
                return true;
            }
        }

        /// <summary>
        /// 2线-档案内容，避免英文文案超长
        /// </summary>
        public string Archives
        {
            // Joins the two text parts with a line break only when the second part is not blank;
            // otherwise the first part stands alone.
            get
            {
                if (!string.IsNullOrWhiteSpace(Language.archives2))
                {
                    return Language.archives1 + Environment.NewLine + Language.archives2;
                }

                return Language.archives1;
            }
        }

        /// <summary>
        /// 2线-解锁条件，避免英文文案超长
        /// </summary>
        public string Collapse
        {
            // Same rule as Archives, applied to the collapse text.
            get
            {
                if (!string.IsNullOrWhiteSpace(Language.collapse2))
                {
                    return Language.collapse1 + Environment.NewLine + Language.collapse2;
                }

                return Language.collapse1;
            }
        }

        /// <summary>
        /// Token of the pending auto-clear, cancelled whenever ErrorMessage is set again.
        /// </summary>
        private CancellationTokenSource? clearErrorCancelToken;

        private string? errorMessage;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string? ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                SetProperty(ref errorMessage, value);
                RaisePropertyChanged(nameof(ErrorVisibility));
                // Each non-empty message restarts a 5 s timer, so a message set at 0 s and another
                // set at 3 s is cleared at 8 s. The continuation shares the token, so a cancelled
                // timer never clears anything.
                if (!string.IsNullOrEmpty(value))
                {
                    //延时5s自动清空错误信息
                    clearErrorCancelToken?.Cancel();
                    clearErrorCancelToken = new CancellationTokenSource();
                    Task.Delay(5000, clearErrorCancelToken.Token).ContinueWith(t =>
                    {
                        // Setting the empty string goes through the else branch, which cancels
                        // this same token.
                        ErrorMessage = "";
                    }, clearErrorCancelToken.Token);
                }
                else
                {
                    //清空后清除延迟任务
                    clearErrorCancelToken?.Cancel();
                }
            }
        }

        /// <summary>
        /// 错误提示框显示控制
        /// </summary>
        public Visibility ErrorVisibility
        {
            get
            {
                // Visible exactly while ErrorMessage has text, so the 5 s auto-clear also hides
                // the box.
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        private System.Windows.Visibility characterStoreVisibility;
        /// <summary>
        /// 人物商店的可见性
        /// </summary>
        public System.Windows.Visibility CharacterStoreVisibility 
        {
            get { return characterStoreVisibility; }
            set 
            { 
                // MyCharactersVisibility is derived from this field, so its change is raised here
                // too.
                SetProperty(ref characterStoreVisibility, value);
                RaisePropertyChanged(nameof(MyCharactersVisibility));
            }
        }

        /// <summary>
        /// 我的角色可见性
        /// </summary>
        public System.Windows.Visibility MyCharactersVisibility
        {
            get
            {
                // Inverse of the store's visibility: the list shows whenever the store is not
                // Visible, including when it is Hidden.
                if (characterStoreVisibility == Visibility.Visible) 
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 播放或暂停角色语音命令
        /// </summary>
        public ICommand PlayOrPauseVoiceCmd { get; set; }

        /// <summary>
        /// 窗口加载后的回调命令
        /// </summary>
        public ICommand OnWindowLoadedCmd { get; set; }

        /// <summary>
        /// 下载并使用角色命令
        /// </summary>
        public ICommand DownloadAndUseCmd { get; set; }

        /// <summary>
        /// 窗口关闭命令
        /// </summary>
        public ICommand OnCloseCmd { get; set; }

        /// <summary>
        /// 进入或退出角色商店命令 当前不可见则进入角色商店，否则退出角色商店
        /// </summary>
        public ICommand EnterCharacterStoreCmd { get; set; }

        /// <summary>
        /// 取消订阅命令
        /// </summary>
        public ICommand UnSubscribeCmd { get; set; }

        public CharacterDetailViewModel()
        {
            // -1 becomes WaveOutEvent.DeviceNumber in every player, which in NAudio selects the
            // default output device.
            outAudioDeviceId = -1;

            // Closes the window on the UI thread whenever LogOutEvent is published, including from
            // GetCharacters. wnd is null until OnWindowLoaded runs, so nothing is closed before
            // that.
            Global.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Subscribe((tip) =>
            {
                wnd?.Close();
            }, ThreadOption.UIThread);

            OnCloseCmd = new DelegateCommand(OnClose);
            OnWindowLoadedCmd = new DelegateCommand<Window>(OnWindowLoaded);
            // Both commands read SelectCharactor at execution time and assume a character is
            // selected.
            DownloadAndUseCmd = new DelegateCommand(() => { DownloadAndUse(this.SelectCharactor.CharacterId); });
            UnSubscribeCmd = new DelegateCommand(() => { UnSubscribe(this.SelectCharactor); });
            // The parameter is the character to select after reloading. When the store is being
            // left, the list is fetched again, and a null id selects the first character.
            EnterCharacterStoreCmd= new DelegateCommand<long?>(characterId =>
            {
                if (CharacterStoreVisibility == Visibility.Collapsed)
                {
                    CharacterStoreVisibility = Visibility.Visible;
                    // Opening the store sets a white background and grey close-button brushes, the
                    // same values OnWindowLoaded uses. LoadCharacters later restores the themed
                    // background.
                    wnd.Background = new SolidColorBrush(Colors.White);
                    wnd.Resources["DlgWndCloseBtn_Default"] = (SolidColorBrush)new BrushConverter().ConvertFrom("#999999");
                    wnd.Resources["DlgWndCloseBtn_Hover"] = (SolidColorBrush)new BrushConverter().ConvertFrom("#B8B8B8");
                }
                else
                {
                    CharacterStoreVisibility = Visibility.Collapsed;
                    LoadCharacters(characterId);
                }
            });
            PlayOrPauseVoiceCmd=new DelegateCommand(async () =>
            {
                // No player exists until a character has been selected.
                if (player == null)
                {
                    return;
                }
                try
                {
                    // IsPlaying waits for the player's background open, so the toggle acts on the
                    // real device state.
                    if (await player.IsPlaying())
                    {
                        player.Pause();
                    }
                    else
                    {
                        // The callback runs only when the clip ends on its own, and it resets the
                        // bound IsPlaying flag.
                        player.Play(() => IsPlaying = false);
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = "音频组件处理失败";
                    LogUtil.LogError(ex, ErrorMessage);
                }
            });
        }

        /// <summary>
        /// 加载角色信息
        /// </summary>
        /// <param name="characterId"></param>
        private async void LoadCharacters(long? characterId)
        {
            // Rebinds the background to the WindowBackgroundBrush resource, undoing the white
            // brush set when the store opened.
            if (this.wnd != null)
            {
                this.wnd.SetResourceReference(Window.BackgroundProperty, "WindowBackgroundBrush");
            }
            // The list is fetched on the thread pool. The continuation is scheduled on the
            // synchronization context captured here, normally the UI thread, so the selection is
            // made there.
            await Task.Run(async()=>{ 
                await GetCharacters(); 
            }).ContinueWith((t, o) =>
            {
                if (characterId != null)
                {
                    // An id missing from the list yields null, which clears the selection.
                    SelectCharactor = Characters.FirstOrDefault(b => b.CharacterId == characterId.Value);
                }
                else
                {
                    // An empty list leaves the previous selection unchanged.
                    if (Characters.Count > 0)
                    {
                        SelectCharactor = Characters.First();
                    }
                }
            }, null, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="curCharactorInfo"></param>
        private async void UnSubscribe(CharactorInfoEx curCharactorInfo)
        {
            // The character is removed only after the service answers with ErrorCode 0. Any other
            // code is shown and logged, and the list stays as it was.
            var unSubscribeResult  = await CharacterSubscribeRequest.UpdateUserCharacterSubscribe(curCharactorInfo.CharacterId, false);
            if(unSubscribeResult.ErrorCode != 0)
            {
                var msg = $"取消角色订阅失败：{unSubscribeResult.ErrorCode},{unSubscribeResult.ErrorMessage}";
                ErrorMessage = msg;
                LogUtil.LogError(new Exception(msg), msg);
                return;
            }

            var unSubscribeIndex = Characters.IndexOf(curCharactorInfo);
            //索引号应该向 + 1 优先顺延 如果是最后一位则往前一位挪
            int changeIndex = 0;
            // Picks the neighbour to show next: the following item, or the previous one when
            // removing the last. With three items, removing index 2 selects index 1 and removing
            // index 0 selects index 1; with one item the index is -1, and neither the selection
            // nor the list changes.
            if (unSubscribeIndex == Characters.Count - 1)
            {
                changeIndex = unSubscribeIndex - 1;
            }
            else
            {
                changeIndex = unSubscribeIndex + 1;
            }
            if (changeIndex >= 0 && changeIndex < Characters.Count)
            {
                // The new selection is set before the removal, so changeIndex still points into
                // the unchanged list.
                App.Current.Dispatcher.Invoke(() =>
                {
                    //角色详情页的角色进行切换
                    this.SelectCharactor = Characters[changeIndex];
                    //移除取消订阅的角色
                    this.Characters.Remove(curCharactorInfo);
                });
            }
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        public async Task GetCharacters()
        {
            try
            {
                var res = await CharacterRequest.GetCharacterListAsync();
                // Any non-zero ErrorCode is shown and ends the load without touching Characters.
                // For codes 41002 and 41001, LogOutEvent is also published, which closes this
                // window through the constructor's subscription.
                if (res.ErrorCode != 0)
                {
                    ErrorMessage = res.ErrorMessage;

                    //未登录 或未订阅角色
                    if (res.ErrorCode == 41002 || res.ErrorCode == 41001)
                    {
                        //触发退出事件
                        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<LogOutEvent>().Publish(null);
                    }
                    return;
                }
                // Sorted by Order ascending. An IsBeingUsed value of 1 maps to Using, and any
                // other value maps to Exit.
                var result = res.Data.CharacterList.OrderBy(b => b.Order).ToList();

                ObservableCollection<CharactorInfoEx> newCharacters = new ObservableCollection<CharactorInfoEx>();
                foreach (var character in result)
                {
                    newCharacters.Add(new CharactorInfoEx(character)
                    {
                        CharactorState = character.IsBeingUsed == 1 ? CharactorState.Using : CharactorState.Exit
                    });
                }
                // The collection is replaced whole rather than updated in place, so bindings see a
                // single Characters change, and the previously selected object is not part of the
                // new list.
                Characters = newCharacters;
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, ErrorMessage);
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// 窗口加载完成
        /// </summary>
        /// <param name="wnd"></param>
        private void OnWindowLoaded(Window wnd)
        {
            // Stores the window for later closing and theming. This must run before
            // EnterCharacterStoreCmd, which uses wnd without a null check.
            this.wnd = wnd;
            wnd.Background = new SolidColorBrush(Colors.White);
            wnd.Resources["DlgWndCloseBtn_Default"] = (SolidColorBrush)new BrushConverter().ConvertFrom("#999999");
            wnd.Resources["DlgWndCloseBtn_Hover"] = (SolidColorBrush)new BrushConverter().ConvertFrom("#B8B8B8");
        }


        /// <summary>
        /// 窗口关闭
        /// </summary>
        private void OnClose()
        {
            // Cancels every pending download token, then releases the voice player; the download
            // entries stay in the dictionary.
            foreach(var tsk in downloadTasks)
            {
                tsk.Value.CancellationTokenSource.Cancel();
            }
            player?.Dispose();
        }

        /// <summary>
        /// 立即下载并使用角色（会修改游戏状态）
        /// </summary>
        /// <param name="characterId"></param>
        private void DownloadAndUse(int characterId) 
        {
            // Clearing the message first also cancels any pending auto-clear timer.
            ErrorMessage = string.Empty;
            
            //如果是当前角色则忽略
            if (Global.CurrentCharaterId == characterId)
            {
                return;
            }
            // Recorded before posting, so that a download finishing later for this id applies it,
            // while any later request replaces it.
            lastSelectCharacterId = characterId;

            if (this.webview != null)
            {
                // For id 7 this builds {"current_use_charactor":7}, which is sent to the page as a
                // JSON web message.
                var json = $"{{\"current_use_charactor\":{characterId}}}";
                this.webview.CoreWebView2.PostWebMessageAsJson(json);
            }
        }

        private void ChangeTheme()
        {
        }

        /// <summary>
        /// 下载角色文件
        /// </summary>
        /// <param name="filePath"></param>
        public async Task DownloadFileAsync(CancellationToken cancelToken, int id, string url, string filePath)
        {
            try
            {
                // An already cancelled token skips the download entirely and leaves progress
                // untouched.
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                await CommonHelper.DonwnloadAsync(cancelToken, url, filePath, percentage =>
                {
                    // Progress is a fraction where 1 means done. downloadTasks must already hold
                    // an entry for id, and the bar moves only while that character is selected.
                    downloadTasks[id].DownloadPercent = percentage;
                    if (selectCharactor.CharacterId == id)
                    {
                        DownloadingProcess = percentage;
                    }
                });

                // Single throws unless exactly one listed character has this id, and the catch
                // below then treats it like a failed download.
                var downloadedCharacter = this.Characters.Single(b => b.CharacterId == id);
                // Exit is set once the file is in place. The downloadTasks entry keeps its final
                // percent of 1, which leaves the use button enabled.
                downloadedCharacter.CharactorState = CharactorState.Exit;

                //更新当前展示对象
                if (selectCharactor.CharacterId == id)
                {
                    RaisePropertyChanged(nameof(UseBtntext));
                    RaisePropertyChanged(nameof(UseBtnEnable));
                    DownloadingProcess = 1;
                }

                //如果为当前切换的角色，则改变使用资源
                if (id == lastSelectCharacterId)
                {
                    //如果下载成功后 发现已经选择了其他角色则不进行角色使用
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Applied only if this id is still the last requested one and its token is not
                    // cancelled, so closing the window or a newer request made during the download
                    // prevents the switch.
                    ApplyCharactor(id, null);
                }
            }
            catch (Exception ex)
            {
                // Removing the entry lifts the in-progress block on the use button, so the
                // character can be tried again.
                if (downloadTasks.ContainsKey(id))
                {
                    downloadTasks.Remove(id);
                }
                RaisePropertyChanged(nameof(UseBtnEnable));
                RaisePropertyChanged(nameof(UseBtntext));
                
                // Network errors get a hint to check the connection; any other exception shows its
                // own message.
                if (ex is HttpRequestException)
                {
                    ErrorMessage = "下载失败，请检查网络连接后再次尝试:" + ex.Message;
                }
                else
                {
                    ErrorMessage = ex.Message;
                }

                if (selectCharactor.CharacterId == id)
                {
                    DownloadingProcess = 0;
                }
                LogUtil.LogError(ex, ErrorMessage);
            }
        }
        /// <summary>
        /// Forwards to ModelChecker.ApplyCharactor. DownloadFileAsync passes null for jsonStr.
        /// </summary>
        public async void ApplyCharactor(int id, string jsonStr)
        {
            ModelChecker.ApplyCharactor(id, jsonStr);
        }

        /// <summary>
        /// 从给定的文件路径中获取角色 Id
        /// 从角色的压缩文件的文件名 id.zip 中获取Id
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetCharacterIdFromFilePath(string filePath)
        {
            // Takes the text after the last backslash and drops its last four characters, so
            // C:\res\12.zip gives 12. Without a backslash the whole string is used, and a name
            // shorter than four characters throws ArgumentOutOfRangeException.
            var startIndex = filePath.LastIndexOf(@"\");
            var fileName = filePath.Substring(startIndex + 1);
            return fileName.Substring(0, fileName.Length - ".zip".Length);
        }

        /// <summary>
        /// Data shape for a character model: its names, resource location and checksum, avatar,
        /// placement through X, Y and Scale, and category values.
        /// </summary>
        public class DataFromUGC
        {
            /// <summary>
            /// 角色英文名称
            /// </summary>
            public string NickNameEn { get; set; }

            /// <summary>
            /// 角色名称
            /// </summary>
            public string NickName { get; set; }

            /// <summary>
            /// 资源路径
            /// </summary>
            public string ResUrl { get; set; }

            /// <summary>
            /// 资源MD5
            /// </summary>
            public string ResMd5 { get; set; }

            /// <summary>
            /// 图片路径
            /// </summary>
            public string AvatarUrl { get; set; }

            /// <summary>
            /// 角色类型，内置/UGC
            /// </summary>
            public int CategoryId { get; set; }

            /// <summary>
            /// 角色统一ID，唯一
            /// </summary>
            public int ModelId { get; set; }

            /// <summary>
            /// X坐标
            /// </summary>
            public int X { get; set; }

            /// <summary>
            /// Y坐标
            /// </summary>
            public int Y { get; set; }

            /// <summary>
            /// Scale,比例
            /// </summary>
            public double Scale { get; set; }

            /// <summary>
            /// 1=新皮肤，2=旧皮肤
            /// </summary>
            public int Category { get; set; }

            public int IntimacyLevel { get; set; }
        }

        /// <summary>
        /// 从本地角色文件路径中获取文件名
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetLocalModelFileName(string filePath)
        {
            // Returns the text after the last backslash, so C:\res\12.zip gives 12.zip. When there
            // is no backslash, the whole path is returned.
            var lastIndex = filePath.LastIndexOf(@"\");
            return filePath.Substring(lastIndex + 1);
        }

        /// <summary>
        /// 生成文件MD5值
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GenereateFileMD5Str(string filePath)
        {
            // Opens the file for reading, so a missing file throws FileNotFoundException. The
            // using declaration closes the file when the method returns.
            using var stream = File.OpenRead(filePath);
            var data = MD5.HashData(stream);

            // BitConverter gives dash-separated upper-case pairs such as 0A-1B. Removing the
            // dashes and lowering the case yields the 32-character lower-case hex form.
            return BitConverter.ToString(data).Replace("-", "").ToLower(); ;
        }
    }
}
