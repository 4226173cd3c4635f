using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Control.Overlay;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.Activity;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.Activity;
using PetDesktopApp.ViewModels.Login;
using PetDesktopApp.ViewModels.ReceiveProps;
using PetDesktopApp.Views.Set;
using PetService.Http;
using PetService.Http.Activity;
using PetService.Http.Login;
using PetService.Http.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Config = PetDesktopApp.Domain.Model.Config;
using static PetDesktopApp.Domain.Model.CommonClassManage;

namespace PetDesktopApp.ViewModels.Set;

/// <summary>
/// 设置窗口及其各页共用的数据模型(单例): 导航、语言、账号、控制/声音/通知/通用/隐私设置
/// </summary>
public class SetViewModel : BindableBase
{
    #region 嵌套类型
    public enum VerifyTypeNum
    {
        Default,
        PhoneType,
        EmailType,
        UserNameType,
        UsernameType = UserNameType,
        PasswordType,
        PrivacyPasswordType,
        ForgetPassword,
        AccountDeletionType,
        WXType,
        QQType
    }

    /// <summary>
    /// 账号验证/修改窗口的参数
    /// </summary>
    public class VerifyPageInfo
    {
        public VerifyTypeNum VerifyTypeInfo { get; set; }
        public string VerifyToken { get; set; }
        /// <summary>
        /// 脱敏后的手机号/邮箱
        /// </summary>
        public string PhoneInfo { get; set; }
        public string EmailInfo { get; set; }
        public string RealPhone { get; set; }
        public string RealEmail { get; set; }
        /// <summary>
        /// 是否设置了登录密码
        /// </summary>
        public bool? PasswordInfo { get; set; }
        public Window SetWindow { get; set; }
    }

    public class PaymentInfo
    {
        public string From { get; set; }
        public Window Parentwnd { get; set; }
    }

    public class WndAddStringInfoClass
    {
        public string StringInfo { get; set; }
        public Window Parentwnd { get; set; }
    }

    public class BuyCharacterInfo
    {
        public GetRewardInfo getRewardInfo { get; set; }
        public Window window { get; set; }
    }

    public class InstallationLocationInfoClass
    {
        public int GameId { get; set; }
        public Window Setwnd { get; set; }
    }

    public class ActivityEmailInfo
    {
        public string MainId { get; set; }
        public string From { get; set; }
        public Window wnd { get; set; }
    }
    #endregion

    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string MinGameAssistantHotKey = "MinGameAssistantHotKey";

    /// <summary>
    /// 导航项标签 -> 显示文字的资源键(与标签同名的不列)
    /// </summary>
    private static readonly Dictionary<string, string> LabelKeys = new()
    {
        ["mainStory"] = "story",
        ["challenge"] = "ChallengeMissions",
        ["daily"] = "DailyMissions",
        ["basic"] = "BasicTasks",
        ["gamelibrary"] = "play_along",
        ["Membership"] = "DouV",
    };

    /// <summary>
    /// 未登录也可使用的导航项
    /// </summary>
    private static readonly string[] NoLoginTags = ["control", "general", "Notification", "sound", "language", "FAQContents", "ContectUsTitle", "problem_feedback"];

    private readonly IContainerProvider _container;
    private readonly IEventAggregator _ea;
    private readonly IConfigReaderProvider _configProvider;

    public SetViewModel() : this(ContainerLocator.Container, ContainerLocator.Container?.Resolve<IEventAggregator>(),
        ContainerLocator.Container?.Resolve<IConfigReaderProvider>() ?? new ConfigReaderProvider())
    {
    }

    public SetViewModel(IContainerProvider containerProvider, IEventAggregator ea, IConfigReaderProvider configProvider)
    {
        _container = containerProvider;
        _ea = ea;
        _configProvider = configProvider;
        SysConfig = (Config)configProvider.GetConfig();
        IsPrivacyModeOpenToIm = IsPrivacyMode;

        ClearCacheCmd = new AsyncDelegateCommand(ClearCache);
        UpdateAccountCmd = new DelegateCommand<string>(ChangeAccount);
        UserSexSetCmd = new DelegateCommand(() => ModalDialogManager.ShowDialog(DialogType.UserSexSetPopup, new WndAddStringInfoClass { StringInfo = Sex, Parentwnd = SetWnd() }));
        UserBirDateSetCmd = new DelegateCommand(() => ModalDialogManager.ShowDialog(DialogType.UserBirDateSetPopup, new WndAddStringInfoClass { StringInfo = Birthday, Parentwnd = SetWnd() }));
        UnbindCmd = new DelegateCommand<string>(Unbind);
        PrivacyModeSwitchCmd = new DelegateCommand(SwitchPrivacyMode);
        SignOutCmd = new DelegateCommand(SignOut);
        RedeemCmd = new DelegateCommand(Redeem);
        RegisterEvents();
    }

    #region 事件
    private void RegisterEvents()
    {
        if (_ea == null)
        {
            return;
        }
        _ea.GetEvent<LogInEvent>().Subscribe(OnLogIn, ThreadOption.UIThread);
        _ea.GetEvent<UpdateUserInfo>().Subscribe(() => _ = LoadUserInfo(), ThreadOption.UIThread);
        _ea.GetEvent<QQOrWXVerifyEvent>().Subscribe(OnQQOrWXVerified, ThreadOption.UIThread);
        _ea.GetEvent<DeletionEvent>().Subscribe(OnAccountDeleted, ThreadOption.UIThread);
        _ea.GetEvent<IsAppFirstRunSetEvent>().Subscribe(v => SaveConfig(() => SysConfig.IsFirstRunKey = v, nameof(SysConfig)));
        _ea.GetEvent<NotShowReloadTopicDialogEvent>().Subscribe(v => SaveConfig(() => SysConfig.NotShowReloadTopicDialog = v, nameof(SysConfig)));
        _ea.GetEvent<IMForgetPassword>().Subscribe(OnIMForgetPassword, ThreadOption.UIThread);
        _ea.GetEvent<ImVerifiedPrivacyPsdEvent>().Subscribe(() => IsPrivacyModeOpenToIm = false, ThreadOption.UIThread);
        _ea.GetEvent<UpdateEmailStatus>().Subscribe(() => _container?.Resolve<MainWindowViewModel>()?.UpdateNavigateUnReadStatus(), ThreadOption.UIThread);
        _ea.GetEvent<VoiceOpenSetChange>().Subscribe(a => { if (!a.IsOnlyNotifySetHasChanged) IsVolumeOpen = a.Value; }, ThreadOption.UIThread);
        _ea.GetEvent<ScreenshotSetChange>().Subscribe(a => { if (!a.IsOnlyNotifySetHasChanged) Screenshot = a.Value; }, ThreadOption.UIThread);
        _ea.GetEvent<OpenActivityEmailEvent>().Subscribe(OpenActivityEmail, ThreadOption.UIThread);
        _ea.GetEvent<OpenInstallationLocationPopup>().Subscribe(OpenInstallationLocation, ThreadOption.UIThread);
        _ea.GetEvent<OpenNewCharacterPopup>().Subscribe(OpenNewCharacter, ThreadOption.UIThread);
        _ea.GetEvent<ShopOpenPaymentPage>().Subscribe(from => ModalDialogManager.ShowDialog(DialogType.PaymentPopup, new PaymentInfo { From = from, Parentwnd = SetWnd() }), ThreadOption.UIThread);
        _ea.GetEvent<SetPageOpenPaymentvent>().Subscribe(OpenActivityPayment, ThreadOption.UIThread);
        _ea.GetEvent<GlobalPaymentOpenEvent>().Subscribe(info => ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new WndAddStringInfoClass { StringInfo = info.Uri, Parentwnd = SetWnd() }), ThreadOption.UIThread);
        _ea.GetEvent<OpenGetProps>().Subscribe(ShowProps, ThreadOption.UIThread);
    }

    private void OnLogIn()
    {
        _ = LoadUserInfo();
        _ = LoadCharacterLanguages();
        RaisePropertyChanged(nameof(CharacterLanguage));
    }

    private void OpenActivityEmail(OpenActivityEmailInfo info)
    {
        ModalDialogManager.ShowDialog(DialogType.ActivityEmailWindow, new ActivityEmailInfo { MainId = info.EmailId, From = info.From, wnd = SetWnd() });
    }

    private void OpenInstallationLocation(int gameId)
    {
        ModalDialogManager.ShowDialog(DialogType.InstallationLocationPopup, new InstallationLocationInfoClass { GameId = gameId, Setwnd = SetWnd() });
    }

    private void OpenNewCharacter(string newCharacterInfo)
    {
        var owner = SetWindowOrNull();
        var popup = new NewCharacterPopup(owner?.ActualWidth ?? SystemParameters.PrimaryScreenWidth, owner?.ActualHeight ?? SystemParameters.PrimaryScreenHeight)
        {
            Owner = owner ?? Application.Current?.MainWindow,
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
        };
        popup.DataContext = new NewCharacterPopupViewModel(newCharacterInfo, popup);
        popup.Show();
    }

    /// <summary>
    /// 网页内支付: 国内用活动支付页，海外先下单再打开订单页
    /// </summary>
    private async void OpenActivityPayment(ActivityInfo info)
    {
        if (Helper.Config.AREA == "cn")
        {
            ModalDialogManager.ShowDialog(DialogType.ActivityPaymentPopup, new ColdStartViewModel.AcyivityToAcyivityPaymentInfo { ActivityInfo = info, ActivityWnd = SetWnd() });
            return;
        }
        var res = await ActivitiesInfoRequest.GetGlobalOrderInfo(new GlobalOrderInfoRequest
        {
            PayPackageId = int.TryParse(info.pay_package_id, out var id) ? id : null,
            PayMode = "stripe",
            ItemId = int.TryParse(info.item_id, out var itemId) ? itemId : null,
            ItemType = int.TryParse(info.item_type, out var itemType) ? itemType : null,
            PayFrom = info.from
        });
        if (res?.ErrorCode == 0)
        {
            ModalDialogManager.ShowDialog(DialogType.GlobalPaymentPopup, new WndAddStringInfoClass { StringInfo = res.Data.CodeContent, Parentwnd = SetWnd() });
        }
        else
        {
            DialogMessageBox.Show(Language.OrderFailed + ":" + res?.ErrorMessage);
        }
    }

    private void ShowProps(PaySucceedInfo info)
    {
        var vm = new ReceiveAllPropsNotificationViewModel();
        ModalDialogManager.ShowDialog(DialogType.FullScreenNotification, vm);
        vm.ParseGoodsInfoAndShowNotification(info.ItemInfo, info.HaveOutstationGoods.GetValueOrDefault());
    }

    private static Window SetWindowOrNull()
    {
        return Application.Current?.Windows.OfType<PetDesktopApp.Views.Set.Set>().FirstOrDefault();
    }

    /// <summary>
    /// 弹窗的父窗口: 设置窗口，没有时为主窗口
    /// </summary>
    private static Window SetWnd()
    {
        return SetWindowOrNull() ?? Application.Current?.MainWindow;
    }
    #endregion

    #region 导航
    private IList _navigationItems;

    /// <summary>
    /// 设置窗口左侧导航; 标签即 Set.OnActive / DialogType.Set 的参数
    /// </summary>
    public List<NavigationViewItem> NavigationItems => (List<NavigationViewItem>)(_navigationItems ??= BuildNavigationItems());

    private static List<NavigationViewItem> BuildNavigationItems() =>
    [
        Item("role", typeof(CharactorStore)),
        Item("dialogue", typeof(ChatPage)),
        Item("achievement", null, Item("mainStory", typeof(mainStory)), Item("challenge", typeof(challenge)), Item("daily", typeof(daily)),
            Item("weekly", typeof(weekly)), Item("periodic", typeof(periodic)), Item("basic", typeof(basic))),
        Item("Shop", null, Item("LimitedTimeSale", typeof(LimitedTimeSalePage)), Item("GiftPack", typeof(GiftPackPage)),
            Item("Prop", typeof(PropPage)), Item("Doubi", typeof(DoubiPage))),
        Item("gamelibrary", typeof(GameLibrary)),
        Item("ActivityTab", typeof(ActivityPage)),
        Item("SignIn", typeof(PassPage)),
        Item("Membership", typeof(MembershipPage)),
        Item("backpack", typeof(BackpackPage)),
        Item("Archive", typeof(ArchivePage)),
        Item("AITool", typeof(DeepSeekPage)),
        Item("set_up", null, Item("control", typeof(SetControlPage)), Item("account", typeof(SetAccount)), Item("general", typeof(SetCommonPage)),
            Item("Notification", typeof(SetNotificationPage)), Item("sound", typeof(SetVoicePage)), Item("language", typeof(SetLanguagePage)),
            Item("privacy", typeof(SetPrivacyPage)), Item("redemption_center", typeof(RedeemCodePage))),
        Item("HelpAndCustomerService", null, Item("FAQContents", typeof(FAQPage)), Item("ContectUsTitle", typeof(ContectUsPage)),
            Item("problem_feedback", typeof(FeedbackWeb))),
    ];

    private static NavigationViewItem Item(string tag, Type pageType, params NavigationViewItem[] children)
    {
        return new NavigationViewItem
        {
            Content = Label(tag),
            Tag = tag,
            TargetPageTag = tag,
            TargetPageType = pageType,
            MenuItems = children.ToList<object>()
        };
    }

    private static string Label(string tag)
    {
        return Language.ResourceManager.GetString(LabelKeys.GetValueOrDefault(tag, tag), Language.Culture) ?? tag;
    }

    /// <summary>
    /// 按登录状态显示导航项: 未登录只显示本地设置与帮助页；要打开的项(及其子项)总显示；有可见子项的父项才显示
    /// </summary>
    public void InitNavigationItemStatus(object items, object parent, string selectTag)
    {
        bool loggedIn = !string.IsNullOrEmpty(Global.Token);
        foreach (NavigationViewItem item in (IEnumerable)items)
        {
            bool visible = loggedIn || NoLoginTags.Contains(item.TargetPageTag) || item.TargetPageTag == selectTag
                || (parent as NavigationViewItem)?.TargetPageTag == selectTag;
            if (item.MenuItems.Count > 0)
            {
                InitNavigationItemStatus(item.MenuItems, item, selectTag);
                visible = item.MenuItems.OfType<NavigationViewItem>().Any(c => c.Visibility == Visibility.Visible);
            }
            item.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// 设置窗口关闭: 关闭其上的账号弹窗，聊天记录重新上锁
    /// </summary>
    public void OnClosing()
    {
        _ea?.GetEvent<CloseUpdateOrVerifyAccountWindow>().Publish();
        IsPrivacyModeOpenToIm = IsPrivacyMode;
    }
    #endregion

    #region 语言
    /// <summary>
    /// 界面语言变化(托盘/菜单文字需要刷新)
    /// </summary>
    public event Action AoiceTipChanged;

    public string UILanguage
    {
        get => string.IsNullOrEmpty(SysConfig.UILanguage) ? DefaultUILanguage() : SysConfig.UILanguage;
        set
        {
            SaveConfig(() => SysConfig.UILanguage = value);
            LoadLanguageSet();
        }
    }

    private static string DefaultUILanguage()
    {
        return Helper.Config.AREA == "cn" ? "zh-CN" : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? "ja" : "en";
    }

    /// <summary>
    /// 按保存的界面语言(未保存时按区域)切换资源语言并通知各处刷新
    /// </summary>
    public void LoadLanguageSet()
    {
        Language.Culture = new CultureInfo(UILanguage);
        AuthorizeManager.Instance.Lan = Language.Culture.TwoLetterISOLanguageName;
        if (_navigationItems != null)
        {
            RenameNavigationItems(_navigationItems);
        }
        RaisePropertyChanged(nameof(UILanguage));
        _ea?.GetEvent<LanguageChanged>().Publish();
        AoiceTipChanged?.Invoke();
    }

    private static void RenameNavigationItems(IEnumerable items)
    {
        foreach (NavigationViewItem item in items)
        {
            item.Content = Label(item.TargetPageTag);
            RenameNavigationItems(item.MenuItems);
        }
    }

    private ObservableCollection<CharacterLanguage> _characterLanguages;

    /// <summary>
    /// 角色可用的回复语言
    /// </summary>
    public ObservableCollection<CharacterLanguage> CharacterLanguages
    {
        get => _characterLanguages;
        set => SetProperty(ref _characterLanguages, value);
    }

    public async Task LoadCharacterLanguages()
    {
        var res = await LanguageRequest.LoadLanguageList();
        if (res?.ErrorCode == 0 && res.Data?.LanguageList != null)
        {
            CharacterLanguages = new ObservableCollection<CharacterLanguage>(res.Data.LanguageList);
        }
    }

    /// <summary>
    /// 角色回复语言(服务端保存)
    /// </summary>
    public string CharacterLanguage
    {
        get => Global.Language;
        set => _ = UpdateCharacterLanguage(value);
    }

    private async Task UpdateCharacterLanguage(string value)
    {
        var res = await User.UpdateUserCharacterLanguage(value);
        if (res?.ErrorCode == 0)
        {
            Global.Language = value;
        }
        else
        {
            DialogMessageBox.Show(Language.failed_to_update_ai_output_language_device + ":" + res?.ErrorMessage);
        }
        RaisePropertyChanged(nameof(CharacterLanguage));
    }
    #endregion

    #region 本地设置
    public Config SysConfig { get; }

    /// <summary>
    /// 修改设置并写回本地
    /// </summary>
    private void SaveConfig(Action change, [CallerMemberName] string propertyName = null)
    {
        change();
        (_configProvider as ConfigReaderProvider)?.Save();
        RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// 不在 Config 中的开关存于 ConfigManager
    /// </summary>
    private bool ReadSwitch(string key, bool defaultValue)
    {
        return bool.TryParse(ConfigManager.Read(key), out var value) ? value : defaultValue;
    }

    private void SaveSwitch(string key, bool value)
    {
        ConfigManager.Save(key, value.ToString());
        RaisePropertyChanged(key);
    }

    /// <summary>
    /// 角色窗口置顶
    /// </summary>
    public bool IsCharactorTopmost
    {
        get => SysConfig.IsCharactorTopmost;
        set
        {
            SaveConfig(() => SysConfig.IsCharactorTopmost = value);
            if (_container != null)
            {
                ApplyTopmost(value);
            }
            _ea?.GetEvent<CharactorTopMostChangeEvent>().Publish(value);
        }
    }

    private static void ApplyTopmost(bool topmost)
    {
        if (Application.Current?.MainWindow is not { } main)
        {
            return;
        }
        var handle = new System.Windows.Interop.WindowInteropHelper(main).Handle;
        if (topmost)
        {
            WindowTopMostHelper.StartTopMostCheck(handle);
        }
        else
        {
            WindowTopMostHelper.StopTopMostCheck(handle);
        }
    }

    /// <summary>
    /// 角色窗口可获得焦点(否则仅输入框聚焦时可激活)
    /// </summary>
    public bool IsFocusable
    {
        get => SysConfig.IsFocusable;
        set
        {
            SaveConfig(() => SysConfig.IsFocusable = value);
            if (_container != null)
            {
                ApplyFocusable(value);
            }
        }
    }

    private static void ApplyFocusable(bool focusable)
    {
        if (Application.Current?.MainWindow is not { } main)
        {
            return;
        }
        var handle = new System.Windows.Interop.WindowInteropHelper(main).Handle;
        int style = HwndHostEx.GetWindowLong(handle, HwndHostEx.GWL_EXSTYLE);
        HwndHostEx.SetWindowLong(handle, HwndHostEx.GWL_EXSTYLE, focusable ? style & ~HwndHostEx.WS_EX_NOACTIVATE : style | HwndHostEx.WS_EX_NOACTIVATE);
    }

    /// <summary>
    /// 屏幕识别
    /// </summary>
    public bool Screenshot
    {
        get => SysConfig.Screenshot;
        set
        {
            SaveConfig(() => SysConfig.Screenshot = value);
            _ea?.GetEvent<ScreenshotSetChange>().Publish(new ScreenshotSetChangeArg { Value = value, IsOnlyNotifySetHasChanged = true });
        }
    }

    /// <summary>
    /// 游戏小助手
    /// </summary>
    public bool IsOpenGameAssistant
    {
        get => ReadSwitch(nameof(IsOpenGameAssistant), true);
        set
        {
            SaveSwitch(nameof(IsOpenGameAssistant), value);
            _ea?.GetEvent<GameAssistantSwitchChangeEvent>().Publish(value);
        }
    }

    /// <summary>
    /// 游戏外主动对话
    /// </summary>
    public bool ActiveConversationSwitch
    {
        get => ReadSwitch(nameof(ActiveConversationSwitch), true);
        set => SaveSwitch(nameof(ActiveConversationSwitch), value);
    }

    /// <summary>
    /// 游戏内主动对话
    /// </summary>
    public bool gameActiveDialogueswitch
    {
        get => ReadSwitch(nameof(gameActiveDialogueswitch), true);
        set => SaveSwitch(nameof(gameActiveDialogueswitch), value);
    }

    public bool IsShowNotificationDetail
    {
        get => SysConfig.IsShowNotificationDetail;
        set => SaveConfig(() => SysConfig.IsShowNotificationDetail = value);
    }

    public bool IsPlayNotificationSound
    {
        get => SysConfig.IsPlayNotificationSound;
        set => SaveConfig(() => SysConfig.IsPlayNotificationSound = value);
    }

    /// <summary>
    /// 音量 0-100
    /// </summary>
    public int Volume
    {
        get => SysConfig.Volume;
        set => SaveConfig(() => SysConfig.Volume = Math.Clamp(value, 0, 100));
    }

    /// <summary>
    /// 声音开关
    /// </summary>
    public bool IsVolumeOpen
    {
        get => SysConfig.IsVolumeOpen;
        set
        {
            SaveConfig(() => SysConfig.IsVolumeOpen = value);
            AudioManager.SaveAudioStatue(value);
            _ea?.GetEvent<VoiceOpenSetChange>().Publish(new VoiceOpenSetChangeArg { Value = value, IsOnlyNotifySetHasChanged = true });
        }
    }

    /// <summary>
    /// 输入/输出设备(当前使用系统默认设备, 列表供查看)
    /// </summary>
    public ObservableCollection<AudioDeviceDescriton> InputDevices => AudioManager.EnumerateAudioEndPoints(DataFlow.Capture);

    public ObservableCollection<AudioDeviceDescriton> OutputDevices => AudioManager.EnumerateAudioEndPoints(DataFlow.Render);

    /// <summary>
    /// 开机自启(当前用户的 Run 注册表项)
    /// </summary>
    public bool IsAutoStartup
    {
        get
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey);
            return key?.GetValue(Global.AppName) != null;
        }
        set
        {
            try
            {
                using var key = Registry.CurrentUser.CreateSubKey(RunKey);
                if (value)
                {
                    key.SetValue(Global.AppName, $"\"{Environment.ProcessPath}\" autoStartOnBoot");
                }
                else
                {
                    key.DeleteValue(Global.AppName, false);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "set auto startup failed");
                DialogMessageBox.Show(Language.setup_failed_to_start_boot);
            }
            RaisePropertyChanged();
        }
    }

    public AsyncDelegateCommand ClearCacheCmd { get; }

    /// <summary>
    /// 删除下载的缓存(模型、GIF、音乐、图片)，占用中的文件跳过
    /// </summary>
    private Task ClearCache()
    {
        return Task.Run(() =>
        {
            string dir = Path.Combine(FileHelper.DataPath, "Cache");
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (var file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    LogUtil.LogError(ex, "clear cache");
                }
            }
        });
    }
    #endregion

    #region 热键
    private HotKeyInfo _inputHotKeySet, _touchHeadHotKeySet, _stopTalkHotKeySet, _minGameAssistantHotKeySet;

    public HotKeyInfo InputHotKeySet => _inputHotKeySet ??= SysConfig.InputHotKeySet?.Clone();
    public HotKeyInfo TouchHeadHotKeySet => _touchHeadHotKeySet ??= SysConfig.TouchHeadHotKeySet?.Clone();
    public HotKeyInfo StopTalkHotKeySet => _stopTalkHotKeySet ??= SysConfig.StopTalkHotKeySet?.Clone();
    public HotKeyInfo MinGameAssistantHotKeySet => _minGameAssistantHotKeySet ??= SysConfig.MinGameAssistantHotKeySet?.Clone();

    public string InputHotKeyDisplay => InputHotKeySet?.Display();
    public string TouchHeadHotKeyDisplay => TouchHeadHotKeySet?.Display();
    public string StopTalkHotKeyDisplay => StopTalkHotKeySet?.Display();
    public string MinGameAssistantHotKeyDisplay => MinGameAssistantHotKeySet?.Display();

    /// <summary>
    /// 解析 HotKeyInfo.Display() 的写法("Control, Shift+A"，也接受 "Ctrl+Alt+A")；空或 "null" 为取消热键
    /// </summary>
    public (bool, ModifierKeys, Key) ParseHotKey(string hotKey)
    {
        if (string.IsNullOrWhiteSpace(hotKey) || hotKey == "null")
        {
            return (true, ModifierKeys.None, Key.None);
        }
        var parts = hotKey.Split(['+', ','], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        var modifiers = ModifierKeys.None;
        foreach (var part in parts[..^1])
        {
            if (!Enum.TryParse(part switch { "Ctrl" => "Control", "Win" => "Windows", _ => part }, true, out ModifierKeys modifier))
            {
                return (false, ModifierKeys.None, Key.None);
            }
            modifiers |= modifier;
        }
        return Enum.TryParse(parts[^1], true, out Key key) ? (true, modifiers, key) : (false, ModifierKeys.None, Key.None);
    }

    /// <summary>
    /// 换注册热键: 注销原键，注册新键(游戏小助手的键由其窗口注册)，成功后保存
    /// </summary>
    /// <param name="type">InputHotKey / TouchHeadHotKey / StopTalkHotKey / MinGameAssistantHotKey</param>
    /// <param name="current">界面上的热键</param>
    /// <param name="saved">设置中保存的热键</param>
    public (bool, string) RegistHotkey(HotKeyInfo hotKey, string type, HotKeyInfo current, HotKeyInfo saved)
    {
        if (hotKey.Equals(saved))
        {
            current.Update(saved);
            return (true, string.Empty);
        }
        bool empty = hotKey.ModifierKey == ModifierKeys.None && hotKey.Key == Key.None;
        var others = new[] { SysConfig.InputHotKeySet, SysConfig.TouchHeadHotKeySet, SysConfig.StopTalkHotKeySet, SysConfig.MinGameAssistantHotKeySet }.Where(h => h != saved);
        if (!empty && others.Any(h => hotKey.Equals(h)))
        {
            current.Update(saved);
            return (false, Language.the_shortcut_key_is_occupied_by_another_program_and_the_registration_fails);
        }
        var subscriber = _container?.Resolve<IHotKeySubscriber>();
        subscriber?.UnSubscribe(saved.ModifierKey, saved.Key);
        if (type != MinGameAssistantHotKey && subscriber?.Subscribe(hotKey.ModifierKey, hotKey.Key, type) == false)
        {
            subscriber.Subscribe(saved.ModifierKey, saved.Key, type);
            current.Update(saved);
            return (false, Language.the_shortcut_key_is_occupied_by_another_program_and_the_registration_fails);
        }
        current.Update(hotKey);
        SaveConfig(() => saved.Update(hotKey), type + "Display");
        if (type == MinGameAssistantHotKey)
        {
            _ea?.GetEvent<MinGameAssistantHotKeyChangeEvent>().Publish();
        }
        return (true, string.Empty);
    }
    #endregion

    #region 账号
    private string _userName, _realPhone, _realEmail, _sex, _birthday;
    private bool _hasPassword, _hasPrivacyPassword, _isPrivacyMode, _isPrivacyModeOpenToIm, _isWXBind, _isQQBind;

    public string UserName { get => _userName; set => SetProperty(ref _userName, value); }

    public long UserId => Global.UserId;

    public string RealPhone
    {
        get => _realPhone;
        set { SetProperty(ref _realPhone, value); RaisePropertyChanged(nameof(Phone)); }
    }

    public string RealEmail
    {
        get => _realEmail;
        set { SetProperty(ref _realEmail, value); RaisePropertyChanged(nameof(Email)); }
    }

    /// <summary>
    /// 脱敏的手机号: 138****0000
    /// </summary>
    public string Phone => string.IsNullOrEmpty(RealPhone) || RealPhone.Length < 7 ? RealPhone : RealPhone[..3] + "****" + RealPhone[^4..];

    /// <summary>
    /// 脱敏的邮箱: a***@b.com
    /// </summary>
    public string Email => RealEmail?.IndexOf('@') is > 0 and var at ? RealEmail[..1] + "***" + RealEmail[at..] : RealEmail;

    /// <summary>
    /// 性别 "1"/"2"，未设置为空
    /// </summary>
    public string Sex { get => _sex; set => SetProperty(ref _sex, value); }

    /// <summary>
    /// 生日 yyyy-MM-dd，未设置为空
    /// </summary>
    public string Birthday { get => _birthday; set => SetProperty(ref _birthday, value); }

    public bool HasPassword { get => _hasPassword; set => SetProperty(ref _hasPassword, value); }

    public bool HasPrivacyPassword { get => _hasPrivacyPassword; set => SetProperty(ref _hasPrivacyPassword, value); }

    /// <summary>
    /// 是否已绑定微信/QQ: 已绑定的可解绑
    /// </summary>
    public bool IsWXBind { get => _isWXBind; set => SetProperty(ref _isWXBind, value); }

    public bool IsQQBind { get => _isQQBind; set => SetProperty(ref _isQQBind, value); }

    /// <summary>
    /// 隐私模式: 开启后聊天记录需验证隐私口令才能查看
    /// </summary>
    public bool IsPrivacyMode
    {
        get => _isPrivacyMode;
        set
        {
            SetProperty(ref _isPrivacyMode, value);
            IsPrivacyModeOpenToIm = value;
        }
    }

    /// <summary>
    /// 聊天页是否仍上锁(本次设置窗口内已在聊天页验证过口令则为 false)
    /// </summary>
    public bool IsPrivacyModeOpenToIm { get => _isPrivacyModeOpenToIm; set => SetProperty(ref _isPrivacyModeOpenToIm, value); }

    public DelegateCommand<string> UpdateAccountCmd { get; }
    public DelegateCommand UserSexSetCmd { get; }
    public DelegateCommand UserBirDateSetCmd { get; }
    public DelegateCommand<string> UnbindCmd { get; }
    public DelegateCommand PrivacyModeSwitchCmd { get; }
    public DelegateCommand SignOutCmd { get; }
    /// <summary>
    /// 联系我们的邮箱: 国内与国际区域不同
    /// </summary>
    public string ContectUsEmail => PetDesktopApp.Helper.Config.AREA == "cn" ? Language.InternalEmail : Language.AbroadEmail;
    public Uri ContectUsMailto => new("mailto:" + ContectUsEmail);

    public DelegateCommand RedeemCmd { get; }

    private string _redemptionCode;
    public string RedemptionCode { get => _redemptionCode; set => SetProperty(ref _redemptionCode, value); }

    public async Task LoadUserInfo()
    {
        var res = await User.GetInfo();
        if (res?.ErrorCode != 0 || res.Data == null)
        {
            LogUtil.LogError(Language.failed_to_get_user_information + ":" + res?.ErrorMessage);
            return;
        }
        UserName = res.Data.UserName;
        RealPhone = res.Data.Phone;
        RealEmail = res.Data.Email;
        Sex = res.Data.Sex?.ToString();
        Birthday = res.Data.Birthday;
        HasPassword = res.Data.HasPassword;
        HasPrivacyPassword = res.Data.HasPrivacyPassword;
        IsPrivacyMode = res.Data.PrivacyModeSwitch;
        IsWXBind = res.Data.IsWXBind;
        IsQQBind = res.Data.IsQQBind;
        RaisePropertyChanged(nameof(UserId));
    }

    private VerifyPageInfo PageInfo(VerifyTypeNum type)
    {
        return new VerifyPageInfo { VerifyTypeInfo = type, PhoneInfo = Phone, EmailInfo = Email, RealPhone = RealPhone, RealEmail = RealEmail, PasswordInfo = HasPassword };
    }

    /// <summary>
    /// 账号修改的第一个窗口: 已设置的项先验证身份(VerifyAccountPage)，未设置的直接设置；
    /// 无手机、邮箱和密码可验证时返回 null
    /// </summary>
    public (DialogType, VerifyPageInfo) AccountDialog(VerifyTypeNum type)
    {
        bool canVerify = !string.IsNullOrEmpty(RealPhone) || !string.IsNullOrEmpty(RealEmail) || HasPassword;
        var dialog = type switch
        {
            VerifyTypeNum.UserNameType => DialogType.UpdateAccountPage,
            VerifyTypeNum.PhoneType when string.IsNullOrEmpty(RealPhone) => DialogType.UpdateAccountPage,
            VerifyTypeNum.EmailType when string.IsNullOrEmpty(RealEmail) => DialogType.UpdateAccountPage,
            VerifyTypeNum.PasswordType when !HasPassword => DialogType.UpdatePasswordPage,
            VerifyTypeNum.WXType or VerifyTypeNum.QQType when !canVerify => DialogType.TripartiteLogin,
            _ => DialogType.VerifyAccountPage
        };
        return (dialog, dialog == DialogType.VerifyAccountPage && !canVerify ? null : PageInfo(type));
    }

    private void ChangeAccount(string type)
    {
        var (dialog, info) = AccountDialog(Enum.Parse<VerifyTypeNum>(type));
        if (info == null)
        {
            DialogMessageBox.Show(Language.PleaseSetAMobilePhoneNumberEmailAddressOrPassword);
        }
        else if (dialog == DialogType.TripartiteLogin)
        {
            ModalDialogManager.ShowDialog(dialog, new TripartitleLogininfo
            {
                type = info.VerifyTypeInfo == VerifyTypeNum.QQType ? TripartitleLoginType.VerifyQQ : TripartitleLoginType.VerifyWX,
                wnd = SetWnd(),
                IsSet = true
            });
        }
        else
        {
            info.SetWindow = SetWnd();
            ModalDialogManager.ShowDialog(dialog, info);
        }
    }

    /// <summary>
    /// 解绑微信(WXType)/QQ(QQType): 确认后请求解绑，提示结果并刷新用户信息
    /// </summary>
    private async void Unbind(string type)
    {
        bool qq = type == nameof(VerifyTypeNum.QQType);
        string prompt = qq ? Language.YouWonTBeAbleToLogInWithQqAfterUnbindingAreYouSureYouWantToUnbind : Language.AfterUnbindingYouWillNotBeAbleToLogInWithWeChatAreYouSureYouWantToUnbind;
        if (DialogMessageBox.Show(prompt, Language.UnbindingPrompt, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
        {
            return;
        }
        var res = await UpdateAccountRequest.UnbindQQOrWXInterface(qq ? 1 : 2);
        if (res.ErrorCode == 0)
        {
            ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow { window = SetWnd(), stringInfo = Language.TheUnbindingIsSuccessful });
        }
        else
        {
            DialogMessageBox.Show(Language.UnbindingFailed + ":" + res.ErrorMessage);
        }
        _ = LoadUserInfo();
    }

    /// <summary>
    /// 开关隐私模式前验证隐私口令；还没有口令时先验证账号再设置口令；服务端保存成功后才切换
    /// </summary>
    private async void SwitchPrivacyMode()
    {
        if (VerifyPrivacyPassword(!HasPrivacyPassword))
        {
            HasPrivacyPassword = true;
            var res = await UpdateAccountRequest.UpdatePrivacyModeInterface(!IsPrivacyMode);
            if (res.ErrorCode != 0)
            {
                RaisePropertyChanged(nameof(IsPrivacyMode));
                DialogMessageBox.Show(res.ErrorMessage);
                return;
            }
            IsPrivacyMode = !IsPrivacyMode;
            _ea?.GetEvent<PrivacyMode>().Publish(IsPrivacyMode);
            ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow { window = SetWnd(), stringInfo = IsPrivacyMode ? Language.PrivacyModeIsOn : Language.PrivacyModeIsTurnedOff });
        }
        else
        {
            RaisePropertyChanged(nameof(IsPrivacyMode));
        }
    }

    /// <param name="reset">true: 验证账号后重设口令</param>
    private bool VerifyPrivacyPassword(bool reset)
    {
        var info = PageInfo(VerifyTypeNum.PrivacyPasswordType);
        info.SetWindow = SetWnd();
        if (reset && string.IsNullOrEmpty(RealPhone) && string.IsNullOrEmpty(RealEmail) && !HasPassword)
        {
            DialogMessageBox.Show(Language.PleaseSetAMobilePhoneNumberEmailAddressOrPassword);
            return false;
        }
        return ModalDialogManager.ShowDialog(reset ? DialogType.VerifyAccountPageDialog : DialogType.VerifyPasswordPageDialog, info) is true;
    }

    /// <summary>
    /// 聊天页"忘记隐私口令": 重设后通知聊天页
    /// </summary>
    private void OnIMForgetPassword()
    {
        if (VerifyPrivacyPassword(true))
        {
            HasPrivacyPassword = true;
            _ea?.GetEvent<IMForgetPasswordUpdateSucceed>().Publish();
        }
    }

    private void OnQQOrWXVerified(QQOrWXVerifyInfo info)
    {
        if (info.ErrorCode == 0)
        {
            _ = LoadUserInfo();
            ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow { window = SetWnd(), stringInfo = Language.TheBindingIsSuccessful });
        }
        else
        {
            DialogMessageBox.Show(Language.BindingFailed + ":" + info.ErrorMessage);
        }
    }

    /// <summary>
    /// 兑换码兑换, 成功后刷新用户信息
    /// </summary>
    private async void Redeem()
    {
        if (string.IsNullOrWhiteSpace(RedemptionCode))
        {
            return;
        }
        var res = await RedeemCodeRequest.Redeem(RedemptionCode.Trim());
        if (res.ErrorCode == 0)
        {
            RedemptionCode = string.Empty;
            _ea?.GetEvent<UpdateUserInfo>().Publish();
        }
        _ea?.GetEvent<ToastMessageEvent>().Publish(new ToastMessageArg { Message = res.ErrorMessage });
    }

    private void SignOut()
    {
        if (DialogMessageBox.Show(Language.are_you_sure, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
        {
            CloseSetWindowAndLogOut(null);
        }
    }

    private void OnAccountDeleted()
    {
        CloseSetWindowAndLogOut(Language.TheAccountHasBeenCancelledSuccessfully);
    }

    private void CloseSetWindowAndLogOut(string tip)
    {
        SetWindowOrNull()?.Close();
        _ea?.GetEvent<LogOutEvent>().Publish(tip);
    }
    #endregion
}
