/*
 * Drives the pet's main window. It exposes the bound state of the circle menu, value panel, chat
 * bubble, input box and toast bar, and it runs startup, character loading, logout and hotkey
 * recording. When the window loads, the LZ and sydavik channels check the network and log in
 * through their controllers, while other channels run the upgrade check and the login dialog. A
 * LogInEvent, or a false result from a channel controller's login call, leads into LoadCharacter,
 * which starts hotkeys, core services and unread-status fetching. Chat text arrives through Prism
 * events and is merged into ChatMessages on the UI thread, and a 3-second timer clears it once the
 * interaction has settled.
 */
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Retry;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.Gardelor;
using PetDesktopApp.Domain.Business.Gardelor.Model;
using PetDesktopApp.Domain.Business.Notification;
using PetDesktopApp.Domain.Business.UploadLog;
using PetDesktopApp.Domain.Business.Sydavik;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Extend;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Live2D;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Helper.Volc.TOS;
using PetDesktopApp.ViewModels;
using PetDesktopApp.ViewModels.Login;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetDesktopApp.Views;
using PetDesktopApp.Views.Set;
using PetService.Http;
using PetService.Http.Character;
using PetService.Http.CheckVersion;
using PetService.Http.Login;
using PetService.Http.UnreadStatus;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using PetDesktopApp.Domain.Business.ConversionBack;
using PetDesktopApp.Domain.Business.BackgroundWorkManage;

namespace PetDesktopApp.ViewModels
{
    /// <summary>
    /// Main窗口的ViewModel, 包含了所有在MainWindow上发生的交互逻辑
    /// </summary>
    public partial class MainWindowViewModel : BindableBase, ICharacterLoader, IHotKeySubscriber
    {
        #region Commands

        /// <summary>
        /// 主界面加载完成后的委托命令
        /// </summary>
        public DelegateCommand OnMainWindowLoadedCmd { get; set; }

        /// <summary>
        /// 主界面卸载完成后的委托命令
        /// </summary>
        public DelegateCommand OnMainWindowUnLoadedCmd { get; set; }

        /// <summary>
        /// 导航到设置界面
        /// </summary>
        public DelegateCommand<string> NevigateToSetCmd { get; set; }

        /// <summary>
        /// 登录按钮
        /// </summary>
        public DelegateCommand LoginCmd { get; set; }

        /// <summary>
        /// 退出程序
        /// </summary>
        public DelegateCommand ExitCmd { get; set; }

        /// <summary>
        /// 环形菜单按钮响应
        /// </summary>
        public DelegateCommand<string> OnCirculMenuPanelBtnClickCmd { get; set; }

        /// <summary>
        /// Double-clicking the tray icon opens the role page only when there is a token and
        /// CanOpenSetPage holds. The circle style property below picks Sleep for LZ and sydavik.
        /// For rog, Welvolin and dalravia it picks DeepSeek when Config.AREA is "cn" and Set
        /// otherwise. Every other channel gets Set.
        /// </summary>
        public DelegateCommand TrayMouseDoubleClickCmd { get; set; }
        /// <summary>
        /// 环形按钮样式
        /// </summary>
        public CircleAngle0Model CircleAngleModelType => Config.ProductType == Config.ProductChannel.LZ || Config.ProductType == Config.ProductChannel.sydavik
            ? CircleAngle0Model.Sleep
            : Config.ProductType == Config.ProductChannel.rog || Config.ProductType == Config.ProductChannel.Welvolin || Config.ProductType == Config.ProductChannel.dalravia
                ? (Config.AREA == "cn" ? CircleAngle0Model.DeepSeek : CircleAngle0Model.Set)
                : CircleAngle0Model.Set;

        #endregion

        #region Property

        /// <summary>
        /// Re-entry guard for LogoutAndQuitCharater: 0 when idle, 1 while a logout runs. It is an
        /// int so that Interlocked.CompareExchange can test and set it in one atomic step.
        /// </summary>
        private int isLogout;

        /// <summary>
        /// 禁麦功能属性
        /// </summary>
        private bool _isAudioOpen;

        /// <summary>
        /// 获取或设置禁麦功能
        /// </summary>
        public bool IsAudioOpen
        {
            get => _isAudioOpen;
            set
            {
                // AoiceTip has no backing field and is computed from this flag, so it is raised
                // here too to keep the mute tooltip in step with the switch.
                SetProperty(ref _isAudioOpen, value);
                RaisePropertyChanged(nameof(AoiceTip));
            }
        }

        /// <summary>
        /// 指示屏幕截图功能开启或关闭的状态
        /// </summary>
        private bool _isScreenshotOpen;

        /// <summary>
        /// 获取或设置屏幕截图功能的开启状态
        /// </summary>
        public bool IsScreenshotOpen
        {
            get => _isScreenshotOpen;
            set
            {
                // ScreenshotTip is derived from this flag, so it is re-raised alongside it.
                SetProperty(ref _isScreenshotOpen, value);
                RaisePropertyChanged(nameof(ScreenshotTip));
            }
        }

        /// <summary>
        /// 表示语音功能的提示信息，根据 IsAudioOpen 属性的值而更改
        /// </summary>
        public string AoiceTip
        {
            get
            {
                // With audio off this shows the unmute prompt, and with audio on the click-to-mute
                // prompt. The text is read from the current Language resources on each get, so a
                // language change only needs a property-changed raise.
                if (!IsAudioOpen) { return Language.unmute; } else { return Language.click_mute; }
            }
        }

        /// <summary>
        /// 表示屏幕截图功能的提示信息，根据 IsScreenshotOpen 属性的值而更改
        /// </summary>
        public string ScreenshotTip
        {
            get
            {
                // The wording flips with IsScreenshotOpen and comes from Language on each read,
                // like AoiceTip.
                if (IsScreenshotOpen) { return Language.unidentify_screen_information; } else { return Language.click_start_to_recognize_screen_information_only_genshin_famine_inside_information; }
            }
        }

        /// <summary>
        /// Hooked to SetViewModel.AoiceTipChanged in the constructor, so that both tips are
        /// re-read, for example after the UI language changes on the settings side.
        /// </summary>
        private void HandleUILanChanged()
        {
            RaisePropertyChanged(nameof(AoiceTip));
            RaisePropertyChanged(nameof(ScreenshotTip));
        }

        /// <summary>
        /// 角色窗口置顶状态
        /// </summary>
        public bool IsCharactorTopmost
        {
            // Pass-through to the shared SetViewModel, so the settings page and this window read
            // and write one value. The setter raises change only for this view model's bindings.
            get => _setviewmodel.IsCharactorTopmost;
            set
            {
                _setviewmodel.IsCharactorTopmost = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 角色主动对话
        /// </summary>
        public bool ActiveConversationSwitch
        {
            // Same pass-through pattern as IsCharactorTopmost: the stored value lives in
            // SetViewModel.
            get => _setviewmodel.ActiveConversationSwitch;
            set
            {
                _setviewmodel.ActiveConversationSwitch = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 打开游戏助手
        /// </summary>
        public bool IsOpenGameAssistant
        {
            // Same pass-through pattern; this view model keeps no copy of the flag.
            get => _setviewmodel.IsOpenGameAssistant;
            set
            {
                _setviewmodel.IsOpenGameAssistant = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 主界面的窗口对应的引用
        /// </summary>
        public MainWindow mainWindow => Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// 设置界面的数据模型
        /// </summary>
        private SetViewModel _setviewmodel;

        /// <summary>
        /// 依赖注入的对象
        /// </summary>
        private readonly Prism.Ioc.IContainerProvider _container;

        /// <summary>
        /// 事件机制
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// These helpers are created once in the constructor. The two notifiers share the
        /// NotificationDispatcher singleton, which logout clears.
        /// </summary>
        private UnfinishedTaskNotifier _unfinishedTaskNotifier;
        private DailyCheckInTaskNotifier _dailyCheckInTaskNotifier;
        private ConversionBackReporter _conversionBackReporter;
        /// <summary>
        /// Built from the settings view model's Screenshot object, so it needs the SetViewModel
        /// passed to the constructor.
        /// </summary>
        private BackgroundWorkManager _backgroundWorkManager;


        /// <summary>
        /// Looked up by string key, both for the app title and for chat-state descriptions in
        /// TryUpdateToastMessage.
        /// </summary>
        CultureResource cultureResource = new CultureResource();

        /// <summary>
        /// 面板模型类别
        /// 1.登录界面
        /// 2.人物值面板
        /// </summary>
        public ValuePanelModel ValuePanelModelType
        {
            get
            {
                // The value panel needs both a token and CanOpenSetPage; otherwise the login
                // button is shown. Anything that changes either input must raise
                // ValuePanelModelType, as the CanOpenSetPage setter, the login handler, logout and
                // LoadCharacter do.
                if (!string.IsNullOrEmpty(Global.Token) && CanOpenSetPage)
                    return ValuePanelModel.ValuePanel;
                else
                    return ValuePanelModel.LoginButton;
            }
        }
        public string GardelorLoginBtnContent
        {
            get
            {
                // Maps the OEM login status to a button label. A status outside the three cases
                // falls through to the same label as UnLogin. The OemUserStatusChanged handler
                // raises this property again.
                switch (Global.OemUserStatus)
                {
                    case OemUserStatus.UnLogin:
                        {
                            return "登录";
                        }
                    case OemUserStatus.UnBindPhone:
                        {
                            return "绑定手机号";
                        }
                    case OemUserStatus.Login:
                        {
                            return "已登录";
                        }
                }

                return "登录";
            }
        }


        private string _ModelLink;
        /// <summary>
        /// 人物模型的链接
        /// </summary>
        public string ModelLink
        {
            get => _ModelLink;
            set
            {
                // Set by LoadCharacter to the model URI built from the character details. A failed
                // load leaves the previous value in place.
                SetProperty(ref _ModelLink, value);
            }
        }

        private bool _canopensetpage = true;

        /// <summary>
        /// 通过此标志位指示是否能展示人物面板
        /// </summary>
        public bool CanOpenSetPage
        {
            get => _canopensetpage;
            set
            {
                // Raising ValuePanelModelType keeps the panel-or-login-button choice in step with
                // this flag.
                SetProperty(ref _canopensetpage, value);
                RaisePropertyChanged(nameof(ValuePanelModelType));
            }
        }

        public bool SetBtnShow
        {
            get
            {
                // Only the LZ channel hides the settings button.
                if (Config.ProductType == Config.ProductChannel.LZ)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 托盘图标的可见状态
        /// </summary>
        public Visibility TrayVisibility
        {
            get
            {
                var productType = Config.ProductType;
                // The tray icon is hidden for LZ and sydavik. These two channels also get the
                // Sleep circle style and stop logout early.
                if (productType == Config.ProductChannel.LZ || productType == Config.ProductChannel.sydavik)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 人物面板的电量
        /// </summary>
        public long ValuePanelElectricity => Global.Electricity;

        /// <summary>
        /// 人物面板的亲密度等级
        /// </summary>
        public int ValuePanelIntimacyLevel => Global.IntimavyInfo.IntimavyLevel;

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName
        {
            get
            {
                // tx_mascot takes its own title whatever the area. Otherwise Config.AREA picks the
                // cn or jp title, and any other area, including an unset one, falls back to the en
                // title. The LanguageChanged handler raises this property again.
                if (Config.ProductType == Config.ProductChannel.tx_mascot)
                {
                    return cultureResource["app_title_txj"];
                }

                switch (Config.AREA)
                {
                    case "cn":
                        return cultureResource["app_title_cn"];
                    case "jp":
                        return cultureResource["app_title_jp"];
                    default:
                        return cultureResource["app_title_en"];
                }
            }
        }

        /// <summary>
        /// 渠道按钮背景色
        /// </summary>
        public System.Windows.Media.Brush OEMBackground
        {
            get
            {
                // A new brush is built on every read. sydavik gets its own colour, and every other
                // channel gets the default colour.
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 173, 89));
                }
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 187, 232, 35));
            }
        }

        /// <summary>
        /// 渠道按钮悬停背景色
        /// </summary>
        public System.Windows.Media.Brush OEMBackgroundHover
        {
            get
            {
                // Mirrors OEMBackground: a sydavik-specific hover colour, otherwise the default
                // one, built fresh on each read.
                if (Config.ProductType == Config.ProductChannel.sydavik)
                {
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 204, 105));
                }
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 227, 255, 133));
            }
        }

        /// <summary>
        /// Shared toast content. TryUpdateToastMessage updates it in place, and its TimStamp drives
        /// the auto-hide and 180-second checks in the clear timer.
        /// </summary>
        public ToastMessage ToastMessage { get; set; } = new();
        /// <summary>
        /// The code reads Item1 as whether the input box has focus and Item2 as when that state was
        /// set. The clear timer keeps messages while Item1 is true and for 5 s after Item2. The
        /// initial value marks the box as unfocused at construction time.
        /// </summary>
        public Tuple<bool, DateTime> InputTbFocusState { get; set; } = new Tuple<bool, DateTime>(false, DateTime.Now);

        /// <summary>
        /// Bubble content. DanmakuEmitEvent adds or merges entries, and the clear timer, character
        /// load and logout empty it.
        /// </summary>
        private ObservableCollection<ChatMessage> _chatMessages = new();
        /// <summary>
        /// 对话
        /// </summary>
        public ObservableCollection<ChatMessage> ChatMessages
        {
            get { return _chatMessages; }
            set { SetProperty(ref _chatMessages, value); }
        }

        /// <summary>
        /// Made visible on the first danmaku piece and collapsed again by the clear timer.
        /// </summary>
        private Visibility chatMessagesVisibility = Visibility.Collapsed;
        public Visibility ChatMessagesVisibility
        {
            get { return chatMessagesVisibility; }
            set { SetProperty(ref chatMessagesVisibility, value); }
        }

        /// <summary>
        /// Lets TryUpdateToastMessage show the AI-content notice while a voice plays without a chat
        /// title.
        /// </summary>
        private bool isNeedShowAiTip = true;



        private Visibility toastVisibility = Visibility.Collapsed;
        /// <summary>
        /// 网络异常弹框Visibility状态
        /// </summary>
        public Visibility ToastVisibility
        {
            get { return toastVisibility; }
            set
            {
                SetProperty(ref toastVisibility, value);
                if (value == Visibility.Collapsed)
                {
                    isNeedShowAiTip = true;
                }
                else
                {
                    isNeedShowAiTip = true;
                }
            }
        }
        /// <summary>
        /// Remembers the user's last explicit toggle from OnBarrageClick. ChatAreaHandle restores
        /// it after the pet returns to its normal location.
        /// </summary>
        private Visibility _chatTextBoxLastUsrTriggerVisibility = Visibility.Collapsed;
        private Visibility _chatTextBoxVisibility = Visibility.Collapsed;
        public Visibility ChatTextBoxVisibility
        {
            get
            {
                return _chatTextBoxVisibility;
            }
            set
            {
                SetProperty(ref _chatTextBoxVisibility, value);
            }
        }


        /// <summary>
        /// Shown once a character loads and hidden on logout. ChatAreaHandle ties it to the pet's
        /// location status.
        /// </summary>
        private Visibility _NekoOverheadAreaVisibility;
        public Visibility NekoOverheadAreaVisibility
        {
            get
            {
                return _NekoOverheadAreaVisibility;
            }
            set
            {
                SetProperty(ref _NekoOverheadAreaVisibility, value);
            }
        }

        /// <summary>
        /// System-level error text for the toast. Setting it re-evaluates the toast, and
        /// SetAutoDispearMessage empties it after its timeout.
        /// </summary>
        string sysSetError = "";
        /// <summary>
        /// 系统设置提示
        /// 系统的配置有误
        /// </summary>
        public string SysSetError
        {
            get { return sysSetError; }
            private set
            {
                SetProperty(ref sysSetError, value);
                TryUpdateToastMessage();
            }
        }
        /// <summary>
        /// 聊天状态
        /// </summary>
        ChatStateChange chatState = new ChatStateChange();
        /// <summary>
        /// Latest chat state. The ChatStateChangeEvent handler only replaces it with a state that
        /// has a newer timestamp, and each replacement re-evaluates the toast.
        /// </summary>
        public ChatStateChange ChatState
        {
            get { return chatState; }
            private set
            {
                SetProperty(ref chatState, value);
                TryUpdateToastMessage();
            }
        }
        /// <summary>
        /// Timer token for the current auto-disappearing message. Replacing it cancels the previous
        /// message's timeout.
        /// </summary>
        CancellationTokenSource toastCancelTokenSource;
        public string TextBoxWaterTip
        {
            get
            {
                // Game mode swaps the input placeholder text. The IsInGameMode setter re-raises
                // this property.
                if (isInGameMode)
                {
                    return Language.cutout_game_by_input;
                }
                else
                {
                    return Language.please_enter_text;
                }
            }
        }

        /// <summary>
        /// 是否是游戏模式
        /// </summary>
        private bool isInGameMode;
        /// <summary>
        /// 是否是游戏模式
        /// </summary>
        public bool IsInGameMode
        {
            get { return isInGameMode; }
            set
            {
                // Only TextBoxWaterTip is raised here, because that is the binding that depends on
                // the flag.
                isInGameMode = value;
                RaisePropertyChanged(nameof(TextBoxWaterTip));
            }
        }

        /// <summary>
        /// Seconds that a message, a toast or an input-focus change must sit idle before the clear
        /// timer acts on it.
        /// </summary>
        const int BarrageDisappearInterval = 5;


        /// <summary>
        /// 事件命令-发送文本消息
        /// </summary>
        public ICommand SendMsgCmd { get; set; }
        /// <summary>
        /// 事件命令-弹幕按钮点击
        /// </summary>
        public ICommand BarrageClickCmd { get; set; }
        /// <summary>
        /// 事件命令-展示对话
        /// </summary>
        public ICommand ShowChatCmd { get; set; }
        /// <summary>
        /// 事件命令-打开超链接
        /// </summary>
        public ICommand OpenHyperlinkCmd { get; set; }

        /// <summary>
        /// Runs TimerTickToClearChatMessage every 3 s, from construction onward.
        /// </summary>
        ContinuousWorker _clearChatMessageWorker;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindowViewModel(Prism.Ioc.IContainerProvider containerProvider, IEventAggregator ea, SetViewModel setviewmodel)
        {
            _container = containerProvider;
            _eventAggregator = ea;
            // The saved audio and screenshot switches are loaded first. These setters only touch
            // local fields and raise notifications, so they can run before _setviewmodel is
            // assigned.
            IsAudioOpen = AudioManager.LoadAudioStatue();
            IsScreenshotOpen = ContinuousWorker<ScreenshotManager>.Instance.LoadScreenshotSet();

            //定时清理对话消息
            _clearChatMessageWorker = new ContinuousWorker(ContinuousWorker.TimerType.ThreadingTimer, TimeSpan.FromSeconds(3), TimerTickToClearChatMessage);
            // The timer starts before any event subscription, which is possible because
            // TimerTickToClearChatMessage returns early while no chat state exists.
            _clearChatMessageWorker.Start();

            _unfinishedTaskNotifier = new UnfinishedTaskNotifier(SingletonBase<NotificationDispatcher>.Instance);
            _dailyCheckInTaskNotifier = new DailyCheckInTaskNotifier(SingletonBase<NotificationDispatcher>.Instance);
            _conversionBackReporter = new ConversionBackReporter();
            // The background work manager is built from the injected settings view model before
            // that view model is stored in _setviewmodel.
            _backgroundWorkManager = new BackgroundWorkManager(setviewmodel.Screenshot);
            // Reading Instance forces the startup popup dispatcher singleton to be created now.
            // The value itself is discarded.
            _ = SingletonBase<Domain.Business.StartupPopupWindowDispatch.StartupPopupWindowDispatcher>.Instance;
            _setviewmodel = setviewmodel;
            _setviewmodel.AoiceTipChanged += HandleUILanChanged;
            // Server addresses are set before commands and event subscriptions exist, so any
            // handler that later issues an HTTP request finds them configured.
            SetApiConfig();
            RegisterCmds();
            RegisterEvents();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvents()
        {
            // The behaviour and emotion managers register themselves before this view model
            // subscribes to any event.
            PetBehaviorManager.Instance.Register();
            UserBehaviorManager.Instance.Register();
            PetEmotionsManager.Instance.Register();

            // A language switch refreshes the placeholder and the app title. The tips are
            // refreshed separately through AoiceTipChanged.
            _eventAggregator.GetEvent<LanguageChanged>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(TextBoxWaterTip));
                RaisePropertyChanged(nameof(AppName));
            }, ThreadOption.UIThread);

            // After login the panel switches and the character is loaded. The handler runs on the
            // UI thread, and LoadCharacter dispatches its own window work.
            _eventAggregator.GetEvent<LogInEvent>().Subscribe(async () =>
            {
                RaisePropertyChanged(nameof(ValuePanelModelType));
                await LoadCharacter();
            }, ThreadOption.UIThread);

            // Logout receives the event's tip message. LogoutAndQuitCharater guards itself against
            // re-entry.
            _eventAggregator.GetEvent<LogOutEvent>().Subscribe(LogoutAndQuitCharater, ThreadOption.UIThread);

            // The mode argument is ignored: OnAppRunModeChanged reads Global.RunModel itself.
            _eventAggregator.GetEvent<AppRunModeChangedEvent>().Subscribe(model =>
            {
                OnAppRunModeChanged();
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<ScreenshotSetChange>().Subscribe(arg =>
            {
                // Only notify-only events update the local flag. A change request, such as the one
                // this class publishes from the circle menu, is ignored here. These two
                // subscriptions have no ThreadOption, so they run on the publisher's thread.
                if (arg.IsOnlyNotifySetHasChanged)
                {
                    IsScreenshotOpen = arg.Value;
                }
            });

            _eventAggregator.GetEvent<VoiceOpenSetChange>().Subscribe(arg =>
            {
                if (arg.IsOnlyNotifySetHasChanged)
                {
                    IsAudioOpen = arg.Value;
                }
            });

            // A newly loaded character refreshes the intimacy level and drops the previous
            // character's bubble text.
            _eventAggregator.GetEvent<ChracterLoadedEvent>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(ValuePanelIntimacyLevel));
                ChatMessages?.Clear();
            }, ThreadOption.UIThread);

            // The electricity and intimacy bindings read Global directly, so these events only
            // need to raise change.
            _eventAggregator.GetEvent<ElectricityChangedEvent>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(ValuePanelElectricity));
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<IntimacyInfoChangedEvent>().Subscribe(v =>
            {
                RaisePropertyChanged(nameof(ValuePanelIntimacyLevel));
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<OemUserStatusChanged>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(GardelorLoginBtnContent));
            }, ThreadOption.UIThread);

            // Unread data that UpdateNavigateUnReadStatus publishes from a worker thread lands
            // here on the UI thread.
            _eventAggregator.GetEvent<RenewUnreadStatus>().Subscribe(LoadUnreadStatus, ThreadOption.UIThread);

            // Chat subscriptions are kept in RegistChatEvents, which also hooks the pet location
            // callback.
            RegistChatEvents();
        }

        /// <summary>
        /// 注册命令
        /// </summary>
        private void RegisterCmds()
        {
            // Window load and unload are bound as commands. All commands are assigned here during
            // construction.
            OnMainWindowLoadedCmd = new DelegateCommand(OnMainWindowLoaded);
            OnMainWindowUnLoadedCmd = new DelegateCommand(OnMainWindowUnLoaded);
            // Exit goes through AppController with a reason string that names the tray menu.
            ExitCmd = new DelegateCommand(() =>
            {
                Helper.Login.AppController.AppExit("托盘菜单退出");
            });
            LoginCmd = new DelegateCommand(() =>
            {
                // Publishes a login request tagged with its source, then reports the click as a
                // Login circle-panel click.
                Prism.Ioc.ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<NeedLoginEvent>().Publish("model_context_menu_login_button");
                Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CirclePanelClickEvent>().Publish(circlePanelClickType.Login);
            });
            NevigateToSetCmd = new DelegateCommand<string>(OnNevigateToSet);
            OnCirculMenuPanelBtnClickCmd = new DelegateCommand<string>(OnCirculMenuPanelBtnClick);
            // Tray double-click, navigation and circle-menu clicks each map to one handler. The
            // chat commands follow in initChatCommand.
            TrayMouseDoubleClickCmd = new DelegateCommand(TrayMouseDoubleClickOpenSetPage);
            initChatCommand();
        }

        /// <summary>
        /// 主界面加载完成
        /// </summary>
        private void OnMainWindowLoaded()
        {
            // Screen bounds are computed and a screen-change listener is attached for every
            // channel, before the channel-specific startup.
            ScreenHelper.CalculateMutilScreenLeftAndRight();
            AddScreenNumChangeListener();

            if (Config.ProductType == Config.ProductChannel.LZ)
            {
                // LZ opens a hidden message window whose requests go to LZRequestHandler, then
                // starts its login. InitLegionUserStatus is async void, so this method returns at
                // once.
                MessageWindow.CreateBackgroundWindow(LZRequestHandler.HandleRequest, "TITLE_LZ_IPCHOST_BRINORO_{656E65E1-413D-4DCF-86A5-C96C2C2E27B7}", "TITLE_LZ_IPCHOST_DOUDOUPROXY");
                InitLegionUserStatus();
                return;
            }

            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                XYController.InitMessageWnd();
                // This continuation runs on the UI context after the sydavik login finishes and
                // reacts to launch arguments. The entry flag opens the character page. The
                // campaign flag together with a --target= value passes the Base64-decoded UTF-8
                // text to the notification handler.
                InitSydavikUserStatus().ContinueWith(t =>
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // The entry flag must match exactly, while the campaign flag is compared
                    // without regard to case.
                    if (args.Length > 1 && args.Contains("--from=sydavik-brinoro-entry"))
                    {
                        BlankSetFrame.OpenCharacterPage(null);
                    }

                    if (args.Length > 1 && args.Any(arg => arg.Equals("--from=sydavik-campaign-notification", StringComparison.OrdinalIgnoreCase)))
                    {
                        string target = args.FirstOrDefault(b => b.Trim().StartsWith("--target="));
                        if (!string.IsNullOrEmpty(target))
                        {
                            target = target.Substring("--target=".Length);
                            // Convert.FromBase64String throws FormatException on malformed input,
                            // which faults this continuation task instead of reaching the handler.
                            byte[] bytes = Convert.FromBase64String(target);
                            target = Encoding.UTF8.GetString(bytes);
                            BlankSetFrame.SydaVikNotificationHandler(target);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                return;
            }

            // Every other channel runs the upgrade check and the login dialog synchronously on the
            // UI thread.
            HandleNormalLoginPopupAndUpgradeFlow();
        }

        /// <summary>
        /// 主界面卸载完成
        /// </summary>
        private void OnMainWindowUnLoaded()
        {
            // Stops the topmost polling that LoadCharacter may have started for this window
            // handle.
            WindowTopMostHelper.StopTopMostCheck(new WindowInteropHelper(mainWindow).Handle);
        }

        /// <summary>
        /// 应用运行模式改变
        /// </summary>
        private void OnAppRunModeChanged()
        {
            // The circle panel is closed on any mode change. Hotkeys are registered only in Normal
            // mode and removed in every other mode.
            mainWindow?.CloseCirclePanel();
            if (Global.RunModel == RunMode.Normal)
            {
                RegistHotKey();
                return;
            }
            UnRegistHotKey();
        }

        /// <summary>
        /// 网络连通性检测，失败时每5s重试一次
        /// </summary>
        /// <returns>是否连通</returns>
        private async Task<bool> CheckNetworkConnectivity()
        {
            try
            {
                // Retries up to 120 more times at a fixed 5-second interval with no jitter, so a
                // machine that stays offline is probed for about 10 minutes. An attempt is retried
                // when it throws, when the version call reports failure, or when Windows reports
                // no network at all, even if the call itself succeeded.
                var pipeline = new ResiliencePipelineBuilder<(bool, string)>()
                    .AddRetry(new RetryStrategyOptions<(bool, string)>
                    {
                        ShouldHandle = new PredicateBuilder<(bool, string)>()
                            .Handle<Exception>()
                            .HandleResult(r => !r.Item1 || !NetworkInterface.GetIsNetworkAvailable()),
                        BackoffType = DelayBackoffType.Constant,
                        Delay = TimeSpan.FromSeconds(5),
                        MaxRetryAttempts = 120,
                        UseJitter = false,
                        OnRetry = args =>
                        {
                            var outcome = args.Outcome.Result;
                            LogUtil.LogInfo($"正在进行第{args.AttemptNumber + 1}次网络连通性检测重试.{outcome.Item2}");
                            return default;
                        }
                    })
                    .Build();

                var (isConnected, message) = await pipeline.ExecuteAsync(async (CancellationToken token) =>
                {
                    return await CheckVersionRequest.GetApiVersion();
                });

                // Once the retries are used up, the pipeline hands back the last result, so false
                // here means the final attempt still reported failure.
                if (isConnected)
                {
                    LogUtil.LogInfo("网络连通性检测成功");
                    return true;
                }

                LogUtil.LogError("网络连通性检测失败:" + message);
                return false;
            }
            catch (Exception ex)
            {
                LogUtil.LogError($"网络连通性检测发生异常: {ex}");
                return true;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. A false network check calls Shutdown. A false
        /// return from the LZ controller's login leads straight to loading the character.
        /// </summary>
        public async void InitLegionUserStatus()
        {
            if (!await CheckNetworkConnectivity())
            {
                LogUtil.LogInfo("application exit");
                Application.Current.Shutdown();
            }

            if (!await SingletonBase<LZController>.Instance.HandleLeginzoneUserLogin())
            {
                await LoadCharacter();
            }
        }

        /// <summary>
        /// Same flow as InitLegionUserStatus for sydavik, with null passed to the controller's
        /// login. It returns a Task so that OnMainWindowLoaded can chain the launch-argument
        /// handling after it.
        /// </summary>
        public async Task InitSydavikUserStatus()
        {
            if (!await CheckNetworkConnectivity())
            {
                LogUtil.LogInfo("application exit");
                Application.Current.Shutdown();
            }

            if (!await SingletonBase<XYController>.Instance.HandleSydavikUserLogin(null))
            {
                await LoadCharacter();
            }
        }

        /// <summary>
        /// 普通渠道的升级检查与登录弹框流程
        /// </summary>
        private void HandleNormalLoginPopupAndUpgradeFlow()
        {
            // The version request runs on the thread pool while the UI thread blocks on Result
            // until it returns, so the login dialog never opens before the upgrade decision.
            var versionResponse = Task.Run(() => CheckVersionRequest.GetClientVersion()).Result;
            // An upgrade is offered only when the request succeeded and the running version
            // compares lower than the server's. A forced upgrade schedules shutdown and skips
            // login.
            if (versionResponse.ErrorCode == 0 && Global.Version.CompareTo(versionResponse.Data.Version) < 0)
            {
                versionResponse.Data.IsAutoInstall = true;
                ModalDialogManager.ShowDialog(DialogType.UpgradeDialog, versionResponse.Data);
                if (versionResponse.Data.IsForceInstall)
                {
                    Application.Current?.Dispatcher?.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                    return;
                }
            }

            bool loginSucceed = false;
            if (Config.ProductType == Config.ProductChannel.steam)
            {
                // Steam asks for a silent login and gets back a (success, error) pair. A failure
                // with a message is reported, logged and shown. A failure without a message stays
                // silent but still leads to shutdown.
                var (isSuccess, errorMsg) = ((bool, string))ModalDialogManager.ShowDialog(DialogType.Login, new LoginParameter { SteamSilentLogin = true });
                if (!isSuccess && !string.IsNullOrEmpty(errorMsg))
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.STEAM_LOGIN_FAILURE, new JObject
                    {
                        ["error_msg"] = errorMsg
                    });
                    LogUtil.LogError(new Exception(errorMsg), "steam login fail");
                    DialogMessageBox.Show(errorMsg, "", MessageBoxButton.OK, 350, isShowCloseBtn: true);
                }
                loginSucceed = isSuccess;
            }
            else
            {
                // Other channels read the result from the LoginViewModel that the dialog returns.
                loginSucceed = (ModalDialogManager.ShowDialog(DialogType.Login, null) as LoginViewModel).LoginSucceedToCloseLoginWnd;
            }

            // Without a successful login, shutdown is queued on the dispatcher and the method
            // ends.
            if (!loginSucceed)
            {
                Application.Current?.Dispatcher?.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                return;
            }
        }

        /// <summary>
        /// 监听屏幕数量变化
        /// </summary>
        private void AddScreenNumChangeListener()
        {
            // The callback receives the new left and right edges in device pixels and converts
            // them to WPF units. It does nothing until the main window exists and has a
            // presentation source.
            new ScreenHelper().AddListener((left, right) =>
            {
                if (mainWindow == null)
                {
                    return;
                }

                var transform = PresentationSource.FromVisual(mainWindow)?.CompositionTarget?.TransformToDevice;
                if (!transform.HasValue)
                {
                    return;
                }

                // M11 is the horizontal device-pixels-per-unit factor. At 150% scaling, an edge at
                // 3840 px becomes 3840 / 1.5 = 2560 units.
                double dpiX = transform.Value.M11;
                mainWindow.ScreenLeftP = left / dpiX;
                mainWindow.ScreenRightP = right / dpiX;
                // Only a pet that sits away from its normal location is repositioned when the
                // screens change.
                if (PetLocationStatusManager.Instance.Statue != PetLocationStatus.Normal)
                {
                    ScreenHelper.OnScreenChanged();
                }
            });
        }

        /// <summary>
        /// 设置接口服务地址
        /// </summary>
        private void SetApiConfig()
        {
            // The API server comes from the config reader and the statistics server from
            // Config.STATISTICS_API. Both HTTP managers are singletons, so this setting applies
            // app-wide.
            string apiServer = _container.Resolve<IConfigReaderProvider>().GetConfig().ApiServer;
            HttpManager.Instance.SetServerIp(apiServer);
            StatisticsHttpManager.Instance.SetServerIp(Config.STATISTICS_API.ToString());
            LogUtil.LogInfo("App version: " + Global.Version);
        }

        /// <summary>
        /// 加载角色
        /// </summary>
        public async Task LoadCharacter()
        {
            // The topmost setting is read from config, then applied on the UI thread because it
            // needs the window handle.
            bool needTopmost = Prism.Ioc.ContainerLocator.Container.Resolve<IConfigReaderProvider>().GetConfig().IsCharactorTopmost;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (needTopmost)
                {
                    WindowTopMostHelper.StartTopMostCheck(new WindowInteropHelper(mainWindow).Handle);
                    return;
                }
                WindowTopMostHelper.StopTopMostCheck(new WindowInteropHelper(mainWindow).Handle);
            });

            // The TOS helper is initialised before the character request and disposed again on
            // logout.
            SingletonBase<TosHelper>.Instance.Init();

            HttpBaseResponse<CharacterDetailResponse> response = null;
            if (!string.IsNullOrEmpty(Global.Token))
            {
                // With a token, the current character and figure are requested. A missing figure
                // id becomes its type's default value.
                response = await CharacterRequest.GetCharacterInfoAsync(Global.CurrentCharaterId, Global.CurrentFigureId.GetValueOrDefault());
            }
            else
            {
                // Without a token, a channel name is sent instead: sydavik asks for "sydavik",
                // while LZ and every other channel ask for "gardelor".
                string channel;
                switch (Config.ProductType)
                {
                    case Config.ProductChannel.LZ:
                        channel = "gardelor";
                        break;
                    case Config.ProductChannel.sydavik:
                        channel = "sydavik";
                        break;
                    default:
                        channel = "gardelor";
                        break;
                }
                response = await CharacterRequest.GetCharacterInfoNoTokenAsync(channel);
            }

            // A failed request or empty data is reported and logged, and the method stops before
            // any UI, hotkey or service state changes.
            if (response.ErrorCode != 0 || response.Data == null)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.USE_CHARACTER_FAILURE, new JObject
                {
                    ["msg"] = response.ErrorMessage
                });
                LogUtil.LogError($"加载角色信息失败,{response.ErrorCode},{response.ErrorMessage}");
                return;
            }

            // On success, the model link, overhead area and panel bindings update, hotkeys and
            // core services start, and the window is restored to its last position.
            ModelLink = ModelChecker.GenerateUri(response.Data).ToString();
            NekoOverheadAreaVisibility = Visibility.Visible;
            RaisePropertyChanged(nameof(ValuePanelModelType));
            RaisePropertyChanged(nameof(ValuePanelElectricity));
            RaisePropertyChanged(nameof(ValuePanelIntimacyLevel));
            RegistHotKey();
            InitCoreServices();
            // The window restore is dispatched to the UI thread because the continuation after the
            // await may not be on it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ScreenHelper.ShowWindowOnLastPos();
            });

            // LZ skips the unread-status fetch. Its badges are forced off in LoadUnreadStatus
            // anyway.
            if (Config.ProductType != Config.ProductChannel.LZ)
            {
                UpdateNavigateUnReadStatus();
            }
        }

        /// <summary>
        /// 初始化核心服务
        /// </summary>
        private async void InitCoreServices()
        {
            // async void, started from LoadCharacter without being awaited. Game info is loaded on
            // the thread pool and fed to the screenshot manager, the game enter/exit watcher and
            // focus analysis. A failure there is logged, and chat setup still follows.
            try
            {
                await Task.Run(async () =>
                {
                    var gameInitInfo = await GameEnterAndWatch.GetGameInitInfo();
                    ContinuousWorker<ScreenshotManager>.Instance.NeedScreenListInit(gameInitInfo);
                    GameEnterExitWatcher.NeedPolicingListInit(gameInitInfo);
                    // Each entry's process_name is cut to its file name without extension, nulls
                    // are dropped, and repeats are removed, so ToDictionary never meets a
                    // duplicate key. For example, two entries named "game.exe" give the one key
                    // "game". A null info list gives an empty set.
                    var gameProcesses = gameInitInfo?.Select(g => Path.GetFileNameWithoutExtension((string)g["process_name"])).OfType<string>().Distinct() ?? Enumerable.Empty<string>();
                    Helper.FocusAnalysis.FocusAnalysisHelper.Instance.StartAsync(gameProcesses.ToDictionary(p => p, p => p));
                });
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "Init Enter And Watch Game Info Error");
            }

            // ChatHelper is resolved after the try block, so chat starts even when loading game
            // info failed. DoRecord and OnRecordStop resolve it again on each use.
            _chatHelper = _container.Resolve<ChatHelper>();
            _chatHelper?.Init();
        }

        /// <summary>
        /// 退出登录并退出角色
        /// </summary>
        /// <param name="tipMessage"></param>
        public async void LogoutAndQuitCharater(string tipMessage)
        {
            // Only the first of overlapping logout calls goes on. The finally block resets the
            // flag so that a later logout can run.
            if (Interlocked.CompareExchange(ref isLogout, 1, 0) == 1)
            {
                return;
            }

            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_OUT);
            try
            {
                LogUtil.LogInfo("LogoutAndQuitCharacter");
                // Today's log file is handed to the uploader, and the server logout is awaited,
                // before any local state is torn down.
                UploadLogWorker.ReadAndPutLogFileStream(DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                await PetService.Http.Login.Logout.RequestAsync();

                // Local teardown covers the bubble, the overhead area, any playing audio, the
                // circle panel, the TOS helper, notifications, Global state and the saved token
                // file. Global.Clear runs before the ValuePanelModelType refresh so that the panel
                // falls back to the login button.
                ChatMessages?.Clear();
                NekoOverheadAreaVisibility = Visibility.Collapsed;
                StopTalkKeyCallBackHande();
                mainWindow?.CloseCirclePanel();
                SingletonBase<TosHelper>.Instance.Dispose();
                SingletonBase<NotificationDispatcher>.Instance.Clear();
                Global.Clear();
                RaisePropertyChanged(nameof(ValuePanelModelType));
                (_container.Resolve<ChatHelper>() as IDisposable)?.Dispose();
                // Deleting the isolated token file keeps the next launch from reusing the old
                // session token.
                SecurityStorage.DeleteIsolateFile(Domain.Const.Const.IsoTokenFile);

                // LZ and sydavik stop here. They keep hotkeys and topmost polling and show no
                // login dialog.
                if (Config.ProductType == Config.ProductChannel.LZ || Config.ProductType == Config.ProductChannel.sydavik)
                {
                    return;
                }

                // Other channels also drop hotkeys and topmost polling, send the exit motion to
                // the Live2D view, and play an exit voice.
                UnRegistHotKey();
                WindowTopMostHelper.StopTopMostCheck(new WindowInteropHelper(mainWindow).Handle);
                Web.Live2DWebCmdManager.Instance.Push(new Live2DWebCmd { MotionCmd = "EXIT" });
                VoiceManager.RandomPlayVoice("exit", false, (int)Global.CurrentCharaterId, Global.IntimavyInfo.IntimavyLevel, -1);

                // Steam only shows the tip message, if there is one. Other channels reopen the
                // login dialog with auto-login disabled and the tip shown on load.
                if (Config.ProductType == Config.ProductChannel.steam)
                {
                    if (!string.IsNullOrWhiteSpace(tipMessage))
                    {
                        DialogMessageBox.Show(tipMessage, "", MessageBoxButton.OK, 350, isShowCloseBtn: true);
                    }
                }
                else
                {
                    ModalDialogManager.ShowDialog(DialogType.Login, new LoginParameter { DisableAutoLogin = true, TooltipMessageOnLoad = tipMessage });
                }

                // If there is still no token afterwards, the app shuts down through the
                // dispatcher.
                if (string.IsNullOrEmpty(Global.Token))
                {
                    Application.Current?.Dispatcher?.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError($"LogoutAndQuitCharater Error:{ex}");
            }
            finally
            {
                Interlocked.Exchange(ref isLogout, 0);
            }
        }

        /// <summary>
        /// 注册热键
        /// </summary>
        private void RegistHotKey()
        {
            // Config is read once per key set, but registration runs on the UI thread because it
            // binds to the main window.
            var configProvider = _container.Resolve<IConfigReaderProvider>();
            Application.Current.Dispatcher?.Invoke(() =>
            {
                Window window = mainWindow;
                // The single & evaluates all three registrations even after one fails, so every
                // hotkey is attempted and one dialog reports any failure.
                bool result = HotkeyManager.Regist(window, configProvider.GetConfig().InputHotKeySet.ModifierKey, configProvider.GetConfig().InputHotKeySet.Key, InputHotKeyCallBackHande)
                    & HotkeyManager.Regist(window, configProvider.GetConfig().TouchHeadHotKeySet.ModifierKey, configProvider.GetConfig().TouchHeadHotKeySet.Key, TouchHeadHotKeyCallBackHande)
                    & HotkeyManager.Regist(window, configProvider.GetConfig().StopTalkHotKeySet.ModifierKey, configProvider.GetConfig().StopTalkHotKeySet.Key, StopTalkKeyCallBackHande);
                if (!result)
                {
                    DialogMessageBox.Show(Language.shortcut_key_registration_failed_please_reset_the_shortcut_key, "", MessageBoxButton.OK, 350, isShowCloseBtn: true);
                }
            });
        }

        /// <summary>
        /// 取消注册热键
        /// </summary>
        private void UnRegistHotKey()
        {
            // Unregisters the input and stop-talk combinations read from the current config,
            // through the IHotKeySubscriber resolved from the container.
            var configProvider = _container.Resolve<IConfigReaderProvider>();
            HotKeyInfo inputHotKey = configProvider.GetConfig().InputHotKeySet;
            HotKeyInfo stopTalkHotKey = configProvider.GetConfig().StopTalkHotKeySet;
            var subscriber = Prism.Ioc.ContainerLocator.Container.Resolve<IHotKeySubscriber>();
            subscriber.UnSubscribe(inputHotKey.ModifierKey, inputHotKey.Key);
            subscriber.UnSubscribe(stopTalkHotKey.ModifierKey, stopTalkHotKey.Key);
        }

        /// <summary>
        /// 导航到设置界面
        /// </summary>
        /// <param name="para"></param>
        private void OnNevigateToSet(string para)
        {
            // sydavik maps only "role" and "LimitedTimeSale" to its own pages and ignores other
            // values. Every other channel opens the Set dialog on the page named by para.
            if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                switch (para)
                {
                    case "role":
                        BlankSetFrame.OpenCharacterPage(null);
                        break;
                    case "LimitedTimeSale":
                        BlankSetFrame.OpenPropPage(null);
                        break;
                }
                return;
            }

            ModalDialogManager.ShowDialog(DialogType.Set, para);
        }

        /// <summary>
        /// 环形菜单按钮点击
        /// </summary>
        /// <param name="tag"></param>
        private async void OnCirculMenuPanelBtnClick(string tag)
        {
            // These defaults apply when no case sets them. An unknown tag tracks nothing, because
            // its name is empty, but still publishes a Login click; "aiTool" also keeps the Login
            // type.
            circlePanelClickType clickType = circlePanelClickType.Login;
            string reportName = string.Empty;
            bool redDot = false;

            switch (tag)
            {
                case "role":
                    clickType = circlePanelClickType.Role;
                    reportName = "角色";
                    // redDot records whether the role badge was visible at click time, for the
                    // tracking event.
                    redDot = RoleUnread == Visibility.Visible;
                    VolcDataRequestManager.Instance.Post(VolcEvents.CHARACTER_K);
                    // Each navigation case tries LZ first, then sydavik, then falls back to a page
                    // of the Set dialog.
                    if (Config.ProductType == Config.ProductChannel.LZ)
                    {
                        LZNativeCall.PopupGardeLorToBrinoRo("#character_square", LZNativeCall.lzPageSource.BrinoroCharacter);
                        break;
                    }
                    if (Config.ProductType == Config.ProductChannel.sydavik)
                    {
                        BlankSetFrame.OpenCharacterPage(null);
                        break;
                    }
                    ModalDialogManager.ShowDialog(DialogType.Set, "role");
                    break;
                case "im":
                    clickType = circlePanelClickType.IM;
                    reportName = "对话";
                    VolcDataRequestManager.Instance.Post(VolcEvents.IM_K);
                    if (Config.ProductType == Config.ProductChannel.LZ)
                    {
                        LZNativeCall.PopupGardeLorToBrinoRo("#chat", LZNativeCall.lzPageSource.BrinoroCharacter);
                        break;
                    }
                    if (Config.ProductType == Config.ProductChannel.sydavik)
                    {
                        BlankSetFrame.OpenChatPage();
                        break;
                    }
                    ModalDialogManager.ShowDialog(DialogType.Set, "dialogue");
                    break;
                case "task":
                    clickType = circlePanelClickType.Task;
                    reportName = "任务";
                    redDot = TaskUnread == Visibility.Visible;
                    VolcDataRequestManager.Instance.Post(VolcEvents.Task_K);
                    if (Config.ProductType == Config.ProductChannel.LZ)
                    {
                        LZNativeCall.PopupGardeLorToBrinoRo("#task", LZNativeCall.lzPageSource.BrinoroCharacter);
                        break;
                    }
                    if (Config.ProductType == Config.ProductChannel.sydavik)
                    {
                        BlankSetFrame.OpenTask(null);
                        break;
                    }
                    ModalDialogManager.ShowDialog(DialogType.Set, "mainStory");
                    break;
                case "set":
                    clickType = circlePanelClickType.Set;
                    reportName = "设置";
                    VolcDataRequestManager.Instance.Post(VolcEvents.SETTING_K);
                    if (Config.ProductType == Config.ProductChannel.LZ)
                    {
                        LZNativeCall.PopupGardeLorToBrinoRo("#setting", LZNativeCall.lzPageSource.BrinoroCharacter);
                        break;
                    }
                    if (Config.ProductType == Config.ProductChannel.sydavik)
                    {
                        // sydavik opens settings as a BlankSetFrame dialog routed to its setting
                        // page, not as the Set dialog.
                        ModalDialogManager.ShowDialog(DialogType.BlankSetFrame, new NavigateAndParam { NavigationAddress = BlankSetFrameRoute.setting });
                        break;
                    }
                    ModalDialogManager.ShowDialog(DialogType.Set, "control");
                    break;
                case "sleep":
                    clickType = circlePanelClickType.Sleep;
                    reportName = "唤醒";
                    // Only LZ and sydavik act on sleep. LZ awaits its wake-up cancel. Other
                    // channels just report the click.
                    if (Config.ProductType == Config.ProductChannel.LZ)
                    {
                        await LZRequestHandler.UnWakeUp("桌宠菜单栏取消唤醒");
                        break;
                    }
                    if (Config.ProductType != Config.ProductChannel.sydavik)
                    {
                        break;
                    }
                    // sydavik cancels the wake-up through a WebViewInterop built on a fresh
                    // CharacterDetailViewModel.
                    var webViewInterop = new WebViewInterop(new CharacterDetailViewModel());
                    webViewInterop.UnWakeUp("桌宠菜单栏取消唤醒");
                    break;
                case "voice":
                    // The click type, report and log all use the switch value before any change.
                    // The toggle itself is published as a change request with
                    // IsOnlyNotifySetHasChanged false, which this class's own handler ignores.
                    if (_isAudioOpen)
                    {
                        clickType = circlePanelClickType.CancleMute;
                        reportName = "取消静音";
                    }
                    else
                    {
                        clickType = circlePanelClickType.OpenMute;
                        reportName = "打开静音";
                    }
                    VolcDataRequestManager.Instance.Post(VolcEvents.VOICE_K, new JObject
                    {
                        ["is_open"] = _isAudioOpen
                    });
                    LogUtil.LogInfo("声音开关 " + _isAudioOpen.ToString());
                    _eventAggregator.GetEvent<VoiceOpenSetChange>().Publish(new VoiceOpenSetChangeArg
                    {
                        Value = IsAudioOpen,
                        IsOnlyNotifySetHasChanged = false
                    });
                    break;
                case "screen":
                    // Same pattern for screen recognition: the click type is chosen from the
                    // current flag, and the current value goes out as a change request.
                    if (_isScreenshotOpen)
                    {
                        clickType = circlePanelClickType.OpenScreen;
                        reportName = "打开屏幕识别";
                    }
                    else
                    {
                        clickType = circlePanelClickType.CloseScreen;
                        reportName = "关闭屏幕识别";
                    }
                    VolcDataRequestManager.Instance.Post(VolcEvents.SCREEN_SHOT_K, new JObject
                    {
                        ["is_open"] = _isScreenshotOpen
                    });
                    _eventAggregator.GetEvent<ScreenshotSetChange>().Publish(new ScreenshotSetChangeArg
                    {
                        Value = IsScreenshotOpen,
                        IsOnlyNotifySetHasChanged = false
                    });
                    break;
                case "aiTool":
                    reportName = "deepseek";
                    // The AI tool page opens the same way on every channel, tagged with the
                    // model-view source.
                    Views.Set.Set.OpenAIToolPage("人物模型");
                    break;
            }

            // Tracking and the click event come after the switch, so awaited work such as the LZ
            // wake-up cancel has finished first.
            FirstTabTrackEvent(reportName, "人物模型", redDot);
            Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CirclePanelClickEvent>().Publish(clickType);
        }

        /// <summary>
        /// 一级菜单点击埋点
        /// </summary>
        private void FirstTabTrackEvent(string Name, string from, bool redDot = false)
        {
            // An empty name means the tag matched no case, so nothing is tracked.
            if (string.IsNullOrEmpty(Name))
            {
                return;
            }

            // is_login is true for either a token or a logged-in OEM status. is_mark and is_wake
            // are fixed values.
            DataReporter.TrackEvent("ClickFirstTab", new Dictionary<string, object>
            {
                ["first_tab_name"] = Name,
                ["first_tab_type"] = from,
                ["is_red_dot"] = redDot,
                ["is_mark"] = false,
                ["is_wake"] = true,
                ["is_login"] = !string.IsNullOrEmpty(Global.Token) || Global.OemUserStatus == OemUserStatus.Login
            }, null);
        }

        /// <summary>
        /// 双击托盘打开角色页面
        /// </summary>
        private void TrayMouseDoubleClickOpenSetPage()
        {
            // Same gate as ValuePanelModelType: a token and CanOpenSetPage must both hold.
            if (!string.IsNullOrEmpty(Global.Token) && CanOpenSetPage)
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "role");
            }
        }

        private void initChatCommand()
        {
            // The send command expects the TextBox itself as its parameter, so it can read and
            // clear the text.
            ShowChatCmd = new DelegateCommand(OnShowChat);
            OpenHyperlinkCmd = new DelegateCommand<string>(OpenHyperlink);
            BarrageClickCmd = new DelegateCommand(OnBarrageClick);
            SendMsgCmd = new DelegateCommand<TextBox>(OnSendMsg);
        }
        private void RegistChatEvents()
        {
            // The location callback and three event handlers feed the chat area. The handlers run
            // on the UI thread because they change bound collections and visibility.
            PetLocationStatusManager.Instance.Register(ChatAreaHandle);
            _eventAggregator.GetEvent<ToastMessageEvent>().Subscribe(arg =>
            {
                SetAutoDispearMessage(arg.Message, arg.AutoDisappearSeconds, arg.HighestPriority);
            }, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ChatStateChangeEvent>().Subscribe((sc) =>
            {
                // Out-of-order events are dropped: a state replaces the current one only when its
                // timestamp is later.
                if (ChatState == null || sc.TimeStamp > ChatState.TimeStamp)
                {
                    ChatState = sc;
                }
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<DanmakuEmitEvent>().Subscribe((danmakuPiece) =>
            {
                //添加或者合并content
                if (ChatMessages.Count == 0)
                {
                    // An empty list takes the piece's message holder directly. Otherwise, a holder
                    // without a merge id is added unless that same holder is already present. One
                    // with a merge id is added only if no entry has that id yet, so a repeated
                    // merge id adds nothing.
                    ChatMessages.Add(danmakuPiece.MsgHolder);
                }
                else if (string.IsNullOrEmpty(danmakuPiece.MsgHolder.MessageMergeId) && !ChatMessages.Contains(danmakuPiece.MsgHolder))
                {
                    ChatMessages.Add(danmakuPiece.MsgHolder);
                }
                else if (!string.IsNullOrEmpty(danmakuPiece.MsgHolder.MessageMergeId) && !ChatMessages.Any(b => b.MessageMergeId == danmakuPiece.MsgHolder.MessageMergeId))
                {
                    ChatMessages.Add(danmakuPiece.MsgHolder);
                }

                //对话框展示
                if (ChatMessagesVisibility != Visibility.Visible)
                {
                    // Set only when not already visible. The piece's section is then always
                    // appended to the last entry in the list.
                    ChatMessagesVisibility = Visibility.Visible;
                }

                //往对话框中添加段落
                ChatMessages.Last().RichTextAppend = danmakuPiece.Section;

                //确保滚动到底部
                mainWindow?.sc?.ScrollToBottom();
                mainWindow?.sc2?.ScrollToBottom();
            }, ThreadOption.UIThread);
        }



        /// <summary>
        /// A pet away from its normal location hides the input box. Back at normal, the box returns
        /// to the user's last toggle. The overhead area follows the same status.
        /// </summary>
        private void ChatAreaHandle(PetLocationStatus petLocationStatus)
        {
            if (petLocationStatus != PetLocationStatus.Normal && this.ChatTextBoxVisibility != Visibility.Collapsed)
            {
                ChatTextBoxVisibility = Visibility.Collapsed;
            }
            else
            {
                if (ChatTextBoxVisibility != _chatTextBoxLastUsrTriggerVisibility)
                {
                    ChatTextBoxVisibility = _chatTextBoxLastUsrTriggerVisibility;
                }
            }

            NekoOverheadAreaVisibility = petLocationStatus == PetLocationStatus.Normal ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 定时任务清除对话消息
        /// </summary>
        private void TimerTickToClearChatMessage()
        {
            try
            {
                // Nothing is cleared before any chat state exists, or while the input box is
                // visible and focused.
                if (ChatState == null || (ChatTextBoxVisibility == Visibility.Visible && InputTbFocusState.Item1))
                {
                    return;
                }

                // The interaction counts as finished at rest, after playback completes, after any
                // of the three failures, or once a topic, video or text message has been received.
                var isInteractComplete = ChatState.State == Helper.Chat.ChatState.Initial
                    || ChatState.State == Helper.Chat.ChatState.PlayResponseVoiceComplete
                    || ChatState.State == Helper.Chat.ChatState.SendFailed
                    || ChatState.State == Helper.Chat.ChatState.ResponseFail
                    || ChatState.State == Helper.Chat.ChatState.PullAudioFail
                    || ((ChatState.MsgExtType == MessageExtType.RecommandTopic || ChatState.MsgExtType == MessageExtType.HtmlVideo || ChatState.MsgExtType == MessageExtType.TextMessage) && ChatState.State == Helper.Chat.ChatState.ReciveResponse);
                //消息5s消失
                if (((DateTime.Now - ChatState.TimeStamp).TotalSeconds > BarrageDisappearInterval && (DateTime.Now - InputTbFocusState.Item2).TotalSeconds > BarrageDisappearInterval) && isInteractComplete)
                {
                    // Both the last state change and the last focus change must be more than 5 s
                    // old. With a 3-second tick, a message is cleared between 5 and 8 s after it
                    // settles. The timer does not run on the UI thread, so clearing goes through
                    // the dispatcher.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        ChatMessages?.Clear();

                        ChatMessagesVisibility = Visibility.Collapsed;
                        if (mainWindow?.CirclePanel == null || InputTbFocusState == null)
                        {
                            return;
                        }
                        // The input box is hidden only when the circle panel is not visible and
                        // the box is unfocused.
                        if (mainWindow.CirclePanel.Visibility != Visibility.Visible && !InputTbFocusState.Item1)
                        {
                            ChatTextBoxVisibility = Visibility.Collapsed;
                        }

                    });
                }


                // The toast follows similar rules: it is hidden 5 s after its own timestamp once
                // the interaction is complete and the box is unfocused.
                if (ToastVisibility == Visibility.Visible && !InputTbFocusState.Item1 && isInteractComplete && (DateTime.Now - ToastMessage.TimStamp).TotalSeconds > BarrageDisappearInterval)
                {
                    Application.Current.Dispatcher.Invoke(() => ToastVisibility = Visibility.Collapsed);
                }


                if (ToastVisibility == Visibility.Visible && ToastMessage != null)
                {
                    // A toast still visible after 180 s is force-hidden and reported. The 180–185
                    // s window is wider than the 3-second tick, so a tick falls inside it, and
                    // once the toast is hidden it no longer qualifies.
                    if ((DateTime.Now - ToastMessage.TimStamp).TotalSeconds > 180)
                    {
                        if ((DateTime.Now - ToastMessage.TimStamp).TotalSeconds < 185)
                        {
                            Application.Current.Dispatcher.Invoke(() => ToastVisibility = Visibility.Collapsed);
                            LogUtil.LogError(new Exception("超过3分钟，通知栏未关闭"), $"isInteractComplete:${isInteractComplete},ChatState:${ChatState?.State}");

                            VolcDataRequestManager.Instance.Post(VolcEvents.MainWndToastBarNoDisappear, new JObject
                            {
                                ["ChatState"] = ChatState?.State.ToString() ?? "null",
                                ["isInteractComplete"] = isInteractComplete,
                            });

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so that one bad tick does not stop later
                // ones.
                LogUtil.LogError(e, $"TimerTickToClearChatMessage Error:{e.Message}");
            }
        }

        /// <summary>
        /// 设置系统配置异常提示
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="AutoDisappearSeconds"></param>
        /// <param name="highestPriority"></param>
        private void SetAutoDispearMessage(string msg, int AutoDisappearSeconds = 5, bool highestPriority = false)
        {
            // A highest-priority message goes straight to the toast without touching SysSetError.
            // Any other message is stored in SysSetError, whose setter refreshes the toast.
            if (highestPriority)
            {
                TryUpdateToastMessage(msg);
            }
            else
            {
                SysSetError = msg;
            }

            // Each call cancels the previous timeout, so only the newest message's delay clears
            // SysSetError. A 2-second message followed 1 s later by a 5-second one is cleared 5 s
            // after the second call. The continuation runs on the caller's synchronization
            // context.
            toastCancelTokenSource?.Cancel();
            toastCancelTokenSource = new();
            var ct = toastCancelTokenSource.Token;
            Task.Delay(AutoDisappearSeconds * 1000, ct).ContinueWith(t =>
            {
                if (!ct.IsCancellationRequested)
                {
                    // Emptying SysSetError re-runs TryUpdateToastMessage through the setter, which
                    // may leave the chat state's text in the toast.
                    SysSetError = string.Empty;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }

        /// <summary>
        /// 弹框提示内容~
        /// </summary>
        private void TryUpdateToastMessage(string highestPriorityMsg = null)
        {
            // Picks the toast text in priority order: an explicit message, then an active chat
            // state, then SysSetError. When none applies, the content is reset, but
            // ToastVisibility is left for the clear timer to collapse.
            if (!string.IsNullOrEmpty(highestPriorityMsg))
            {
                //优先展示的提示 如截图配置错误
                ToastMessage.Update(ToastMsgType.SysSetAbnormal, highestPriorityMsg);
                LogUtil.LogInfo($"toast message visible: highestPriorityMsg:{SysSetError}");
                ToastVisibility = Visibility.Visible;
            }
            else if (ChatState != null && ChatState.MsgExtType != MessageExtType.RecommandTopic &&
                (ChatState.State != Helper.Chat.ChatState.Initial && ChatState.State != Helper.Chat.ChatState.PlayResponseVoiceComplete))
            {
                //优先级 聊天状态 > sys系统级别的错误
                //当发送和音频播放的时候展示文字提示
                if (ChatState.State == Helper.Chat.ChatState.PlayVoice && !string.IsNullOrEmpty(ChatState.ChatTitle))
                {
                    // A chat state counts unless the message is a recommended topic or the state
                    // is Initial or PlayResponseVoiceComplete. During PlayVoice a chat title wins,
                    // then the AI-content notice. Any other state shows its description, looked up
                    // in cultureResource.
                    ToastMessage.Update(ToastMsgType.ChatStateChange, ChatState.ChatTitle);
                }
                else if (ChatState.State == Helper.Chat.ChatState.PlayVoice && isNeedShowAiTip)
                {
                    ToastMessage.Update(ToastMsgType.ChatStateChange, Language.content_is_generated_by_ai_and_cannot_be_guaranteed_to_be_completely_trustworthy);
                }
                else
                {
                    ToastMessage.Update(ToastMsgType.ChatStateChange, cultureResource[ChatState.State.GetDescription()]);
                }
                LogUtil.LogInfo($"toast message visible chat state change:{ChatState.State + "," + ChatState.TimeStamp.ToString("yyyyMMdd HH:mm:ss:fff")}");
                ToastVisibility = Visibility.Visible;
            }
            else if (!string.IsNullOrEmpty(SysSetError))
            {
                //系统配置有异常 图片目录不存在等
                ToastMessage.Update(ToastMsgType.SysSetAbnormal, SysSetError);
                LogUtil.LogInfo($"toast message visible: syserror:{SysSetError}");
                ToastVisibility = Visibility.Visible;
            }
            else
            {
                ToastMessage.Update(ToastMsgType.None, string.Empty);
            }
        }

        private void OnSendMsg(TextBox tb)
        {
            // Without a token, the text stays in the box and a login request is published with
            // this source tag.
            if (string.IsNullOrEmpty(Global.Token))
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<NeedLoginEvent>().Publish("model_head_text_chat");
                return;
            }

            var msg = tb.Text;
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                return;
            }

            // Input over 512 characters, for example 513, is refused with a 2-second high-priority
            // toast and left in the box for editing. Accepted text is cleared before it is sent.
            if (tb.Text.Length > 512)
            {
                SetAutoDispearMessage(Language.maxmum_input_limit_for_512_characters, 2, true);
                return;
            }
            tb.Text = null;
            _chatHelper?.SendText(msg);
        }

        /// <summary>
        /// 弹幕按钮点击 切换输入框的显示状态
        /// </summary>
        private void OnBarrageClick()
        {
            if (ChatTextBoxVisibility != Visibility.Visible)
            {
                ChatTextBoxVisibility = Visibility.Visible;
            }
            else
            {
                ChatTextBoxVisibility = Visibility.Collapsed;
            }
            // The toggle is stored as the user's choice, for ChatAreaHandle to restore.
            _chatTextBoxLastUsrTriggerVisibility = ChatTextBoxVisibility;
        }

        /// <summary>
        /// 展示对话页面
        /// </summary>
        private void OnShowChat()
        {
            // Channels other than LZ open the dialogue page of the Set dialog. LZ hands off to its
            // native chat page.
            if (Config.ProductType != Config.ProductChannel.LZ)
            {
                ModalDialogManager.ShowDialog(DialogType.Set, "dialogue");
                return;
            }
            LZNativeCall.PopupGardeLorToBrinoRo("#chat", LZNativeCall.lzPageSource.BrinoroCharacter);
        }

        /// <summary>
        /// 打开超链接
        /// </summary>
        /// <param name="link"></param>
        private void OpenHyperlink(string link)
        {
            // Only absolute http or https links are opened, through the shell's default handler.
            // Anything else, such as a relative path or a file: URI, is ignored.
            if (!string.IsNullOrEmpty(link)
                && Uri.TryCreate(link.Trim(), UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri)
                {
                    UseShellExecute = true
                });
            }
        }
        /// <summary>
        /// Resolved in InitCoreServices and null until then, which OnSendMsg's null-conditional
        /// call tolerates.
        /// </summary>
        ChatHelper? _chatHelper;


        #endregion

        #region HotKeyAndVoice

        /// <summary>
        /// 录音热键的连续触发回调次数
        /// 在userControl Model中主窗口发出录音并开始计数
        /// 当达到一秒的时候计数清零
        /// 如果在一秒内超过十次计数 主动屏蔽热键带来的录音推出结束
        /// </summary>
        int count = 0;

        /// <summary>
        /// 提示检查热键连击状态是否有效的任务
        /// null->无录音响应
        /// 非null->正在count中 
        /// </summary>
        Task HotKeyCheckTask;

        /// <summary>
        /// 摸头热键是否处于触发中
        /// </summary>
        bool isTouchHeadHotKeyPressed;

        /// <summary>
        /// Debounces the record hotkey. The first press starts or stops recording and opens a
        /// 1-second window tracked by HotKeyCheckTask, and presses inside that window only
        /// increment count. On a press after count has passed 10, a warning is shown, showToasting
        /// is set around that call, and count resets. When the window ends, the task clears itself
        /// and resets count.
        /// </summary>
        internal void InputHotKeyCallBackHande()
        {
            if (showToasting)
            {
                return;//弹框正在提示中，禁用录音功能
            }

            if (count > 10)
            {
                showToasting = true;
                DialogMessageBox.Show(Language.please_do_not_press_and_hold_the_shortcut_key_it_will_trigger_the_recording_frequently, "Warning", MessageBoxButton.OKCancel, 350, isShowCloseBtn: true);
                showToasting = false;
                count = 0;
                return;
            }

            if (HotKeyCheckTask == null)
            {
                // Each accepted press is announced as a talk-hotkey interaction before recording
                // toggles.
                Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CharacterInteractiveEvent>().Publish(CharacterInteractiveType.TalkShortKey);

                DoRecord();

                HotKeyCheckTask = Task.Delay(TimeSpan.FromMilliseconds(1000)).ContinueWith(t =>
                {
                    HotKeyCheckTask = null;
                    LogUtil.LogInfo($"快捷键阻隔失效  count:{count}");
                    count = 0;
                });
            }
            else count++;
        }


        /// <summary>
        /// Each call toggles recording: with no active recorder it starts one, otherwise it stops
        /// the active one. Starting assigns a fresh client message id, reports a screenshot for
        /// that id, and passes OnRecordStop to the recorder as its stop callback.
        /// </summary>
        internal async void DoRecord()
        {
            LogUtil.LogInfo("快捷键有效");
            if (string.IsNullOrEmpty(Global.Token))
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<NeedLoginEvent>().Publish("record_hotkey");
                return;
            }


            try
            {
                if (_recordCtl == null)
                {
                    //开始录音
                    Global.CurrentClientMsgId = Guid.NewGuid().ToString();
                    LogUtil.LogInfo($"开始录音");
                    RecordReportScreen(Global.CurrentClientMsgId);
                    await Task.Run(() => _recordCtl = Prism.Ioc.ContainerLocator.Container?.Resolve<ChatHelper>()?.Record(OnRecordStop));
                }
                else
                {
                    //停止当前录音 在OnRecordStop中将该段录音的数据流发出
                    LogUtil.LogInfo($"停止录音");

                    // The recorder is taken and cleared before stopping, so a quick next press
                    // starts a new recording and this one is not stopped twice.
                    var recordCtl = _recordCtl;
                    _recordCtl = null;
                    await Task.Run(() => OnRecordStop(recordCtl.StopRecordAsync()));
                }
            }
            catch (Exception ex)
            {
                // Any failure clears the recorder so the next press starts fresh. An NAudio
                // MmException with UnspecifiedError is treated as a microphone privacy block and
                // opens that dialog. Other errors show a message with the exception text.
                _recordCtl = null;

                LogUtil.LogError(ex, "捕获并展示给用户的异常:" + ex.Message);
                var isMicphonePrivacyError = ex is NAudio.MmException code1 && code1.Result == NAudio.MmResult.UnspecifiedError;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (isMicphonePrivacyError)
                    {
                        ModalDialogManager.ShowDialog(DialogType.MicrophonePrivacy, null);
                    }
                    else
                    {
                        DialogMessageBox.Show(Language.Record_Failed + "：" + ex.Message, "", MessageBoxButton.OK, 350, isShowCloseBtn: true);
                    }
                });
            }
        }

        /// <summary>
        /// 上报录音时的游戏截图
        /// </summary>
        /// <param name="currentClientMsgId"></param>
        private async void RecordReportScreen(string currentClientMsgId)
        {
            // Item1 is sent as the game and Item2 as the screenshot, and nothing is reported when
            // Item2 is empty. The report carries the same client message id that DoRecord just
            // assigned.
            var screenshotInfo = ContinuousWorker<ScreenshotManager>.Instance.GetCurrentScreenshot();
            if (!string.IsNullOrEmpty(screenshotInfo.Item2))
            {
                var serverMessageID = new PetService.Http.Login.User.ServerMessageID
                {
                    CurrentAudioScreenShot = screenshotInfo.Item2,
                    Game = screenshotInfo.Item1,
                    ClientMessageId = currentClientMsgId
                };
                var screenshotResponse = await PetService.Http.Login.User.ReportUserAction(PetService.Http.Login.User.UserActionType.TALK_WITH_SCREENSHOT, Global.CurrentCharaterId.ToString(), serverMessageID, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());

                // A non-zero error code is reported with the screenshot and game values, then
                // logged. No retry is made.
                if (screenshotResponse.ErrorCode != 0)
                {
                    var errInfo = $"识别游戏失败：{screenshotResponse.ErrorCode},{screenshotResponse.ErrorMessage}";
                    VolcDataRequestManager.Instance.Post(VolcEvents.REPORT_TO_SERVER_SIDE_FAILURE, new JObject
                    {
                        ["report_type"] = PetService.Http.Login.User.UserActionType.TALK_WITH_SCREENSHOT.ToString(),
                        ["msg"] = errInfo,
                        ["CurrentAudioScreenShot"] = screenshotInfo.Item2,
                        ["Game"] = screenshotInfo.Item1
                    });
                    LogUtil.LogError(new Exception(errInfo), errInfo);
                }
            }
        }

        internal async Task OnRecordStop(Task<RecordInfo> onAutoStopCallBack)
        {
            // Reached both from the recorder's own stop and from DoRecord's manual stop. The lock
            // makes concurrent stop paths run one at a time.
            using var _ = await _recordLock.LockAsync();


            var recordInfo = await onAutoStopCallBack;
            _recordCtl = null;

            // A null RecordInfo sends nothing. Otherwise the voice goes out through a freshly
            // resolved ChatHelper.
            if (recordInfo != null)
            {
                Prism.Ioc.ContainerLocator.Container?.Resolve<ChatHelper>()?.SendVoice(recordInfo);
            }
        }

        /// <summary>
        /// 是否正在弹框提示中（ex 禁用快捷键）
        /// </summary>
        bool showToasting = false;

        /// <summary>
        /// 对象录音功能
        /// </summary>
        IRecordAudio _recordCtl;

        /// <summary>
        /// 录音时的竞态锁
        /// </summary>
        SemaphoreLock _recordLock = new SemaphoreLock();






        /// <summary>
        /// 订阅热键事件
        /// </summary>
        /// <param name="HotkeyModifier"></param>
        /// <param name="key"></param>
        /// <returns>是否订阅成功</returns>
        public bool Subscribe(ModifierKeys HotkeyModifier, System.Windows.Input.Key key, string type)
        {
            // The type string selects the callback. Any unlisted type, including the input hotkey,
            // gets the input handler, and "MinGameAssistantHotKey" registers with a null callback.
            HotkeyManager.HotKeyCallBackHanlder Handle = InputHotKeyCallBackHande;

            switch (type)
            {
                case "StopTalkHotKey":
                    Handle = StopTalkKeyCallBackHande;
                    break;

                case "TouchHeadHotKey":
                    Handle = TouchHeadHotKeyCallBackHande;
                    break;

                case "MinGameAssistantHotKey":
                    Handle = null;
                    break;
            }

            return HotkeyManager.Regist(Application.Current.MainWindow, HotkeyModifier, key, Handle);
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="HotkeyModifier"></param>
        /// <param name="key"></param>
        public void UnSubscribe(ModifierKeys HotkeyModifier, System.Windows.Input.Key key)
        {
            // Unregisters the combination on the current main window.
            HotkeyManager.UnRegist((System.Windows.Application.Current.MainWindow), HotkeyModifier, key);
        }

        /// <summary>
        /// 停止说话热键回调
        /// </summary>
        public void StopTalkKeyCallBackHande()
        {
            // Also called during logout to stop any playing audio.
            Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CharacterInteractiveEvent>().Publish(CharacterInteractiveType.StopTalkShortKey);
            AudioManager.StopPlayingAudio();
        }

        /// <summary>
        /// 摸头热键回调 1s内只响应一次
        /// </summary>
        public void TouchHeadHotKeyCallBackHande()
        {
            // A 1-second latch: repeats within a second of the last accepted press are dropped.
            // The reset runs on a pool thread after the delay.
            if (isTouchHeadHotKeyPressed)
            {
                return;
            }

            isTouchHeadHotKeyPressed = true;
            Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CharacterInteractiveEvent>().Publish(CharacterInteractiveType.TouchHeadShortKey);
            // The tap is pushed to the behaviour manager and tracked with the current character
            // id.
            UserBehaviorManager.Instance.Push(UserBehavior.TapHead);
            VolcDataRequestManager.Instance.Post(VolcEvents.TOUCH_HEAD, new JObject
            {
                ["v_id"] = Global.CurrentCharaterId
            });
            LogUtil.LogInfo("快捷键触发-->摸头");
            Task.Delay(TimeSpan.FromSeconds(1)).ContinueWith(task =>
            {
                isTouchHeadHotKeyPressed = false;
            });
        }

        private Visibility _roleunread = Visibility.Collapsed;
        /// <summary>
        /// 角色未读红点
        /// </summary>
        public Visibility RoleUnread
        {
            get => _roleunread;
            // Set from LoadUnreadStatus. The circle menu reads it for the tracking red-dot flag.
            set => SetProperty(ref _roleunread, value);
        }

        private Visibility _taskunread = Visibility.Collapsed;
        /// <summary>
        /// 任务未读红点
        /// </summary>
        public Visibility TaskUnread
        {
            get => _taskunread;
            set => SetProperty(ref _taskunread, value);
        }

        /// <summary>
        /// Static, so all instances share one fetch token. Each call cancels the previous fetch's
        /// token before starting its own.
        /// </summary>
        static CancellationTokenSource cts = new CancellationTokenSource();
        public async void UpdateNavigateUnReadStatus()
        {
            try
            {
                // 取消上一个请求
                cts?.Cancel();
                cts?.Dispose();
                cts = new CancellationTokenSource();

                // The token only stops the work from starting if it was already cancelled; it does
                // not interrupt a running request. A cancelled start surfaces as
                // TaskCanceledException and is ignored.
                await Task.Run(async () =>
                {
                    var result = await UnreadStatusRequest.GetUnreadStatusAsync();
                    // A null response or a non-zero error code is reported and logged. Data is
                    // published through RenewUnreadStatus and handled on the UI thread by
                    // LoadUnreadStatus.
                    if (result is null or { ErrorCode: not 0 })
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.LOAD_UNREAD_STATUS_ERROR, new JObject
                        {
                            ["type"] = "Bar&Tray&Icon",
                            ["errorcode"] = result?.ErrorCode,
                            ["errormsg"] = result?.ErrorMessage,
                        });
                        LogUtil.LogError("pull getunreadstatus error");
                        return;
                    }

                    if (result.Data != null)
                    {
                        //显示小红点
                        Prism.Ioc.ContainerLocator.Container?.Resolve<IEventAggregator>()?.GetEvent<RenewUnreadStatus>()?.Publish(result.Data);
                    }
                }, cts.Token);
            }
            catch (TaskCanceledException)
            {
                // 请求被取消，不做处理
            }
            catch (Exception ex)
            {
                LogUtil.LogError($"An error occurred: {ex.Message}");
            }
            finally
            {
                // The source is disposed and cleared when the fetch ends, so the next call starts
                // from null.
                cts?.Dispose();
                cts = null;
            }
        }

        /// <summary>
        /// LZ always hides both badges. Other channels follow the character and task flags.
        /// </summary>
        private async void LoadUnreadStatus(UnreadStatus info)
        {
            //避免LZ出现红点
            if (Config.ProductType != Config.ProductChannel.LZ)
            {
                RoleUnread = info.CharacterFlag ? Visibility.Visible : Visibility.Collapsed;
                TaskUnread = info.TaskFlag ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                RoleUnread = Visibility.Collapsed;
                TaskUnread = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
