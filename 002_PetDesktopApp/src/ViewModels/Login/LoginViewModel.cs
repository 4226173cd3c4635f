/*
 * Drives the login window. It picks the login mode, validates the form and sends phone or email
 * verification codes. It signs in by phone code, account password, email code, Google OAuth,
 * Steam, QQ/WeChat events or a stored refresh token. Every successful path ends in OnLoginSucess,
 * which sets the global tokens, writes or deletes the encrypted account, token, phone, email and
 * login-type files, pulls the user profile and closes the window. On load those files, read back
 * with the same Entropy bytes, prefill the form and can start token auto-login; a manual login or
 * closing the window cancels it through autoLoginCancelToken. A background task downloads dated
 * login pictures as base64 text per language into folders named by Unix seconds, then sweeps older
 * folders.
 */
using FluentValidation.Results;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Retry;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.UserProfileManage;
using PetDesktopApp.Domain.Const;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Extend;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.OAuth;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using PetService.Http;
using PetService.Http.Login;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Globalization;
using System.IO;
using System.Threading;
using PetDesktopApp.Helper.DataReport;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using DialogMessageBox = PetDesktopApp.Control.DialogMessageBox;




namespace PetDesktopApp.ViewModels.Login
{
    /// <summary>
    /// View model bound to the login window. Failures from the FluentValidation validator are
    /// pushed per property through SetError and ClearError, so the view can show each one beside
    /// its field.
    /// </summary>
    public class LoginViewModel : ValidatableBindableBase
    {
        /// <summary>
        /// Window that this view model closes on success. Its Closed event is hooked in the
        /// constructor and unhooked again in OnLoginWndClosed.
        /// </summary>
        private readonly Window loginWnd;
        /// <summary>
        /// Set true just before this view model closes the window itself, so OnLoginWndClosed can
        /// tell a successful close from the user dismissing the page and report only the latter.
        /// </summary>
        public bool LoginSucceedToCloseLoginWnd { get; set; }
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Created in the constructor. DoLogin runs every rule; the send-code commands and Google
        /// login each validate a single property.
        /// </summary>
        private LoginViewModelValidator validator;
        /// <summary>
        /// Captured once by OnPasswordBoxLoaded. Password reads and writes go through it, so the
        /// Password getter returns null until the box has loaded.
        /// </summary>
        private PasswordBox passwordBox;
        private TextBox textbox;
        //取消control
        private CancellationTokenSource cancelToken;
        //取消autologin
        private CancellationTokenSource autoLoginCancelToken;
        /// <summary>
        /// Config key holding the Unix-seconds folder name of the last login picture that
        /// downloaded successfully. GetLoginPic reads it and LoginPicConfigurate writes it.
        /// </summary>
        public const string LoginLatestSourceKey = "LoginLatestSource";
        /// <summary>
        /// True only in _buildin channels on their first run. In that case ProcessOemFirstRun
        /// copies the IsAutoStart checkbox into the settings view model at login time.
        /// </summary>
        private bool isNeedProcessOemFirstRun = false;


        private string _email;
        public string Email { get => _email; set => SetProperty(ref _email, value); }
        /// <summary>
        /// When set before the window loads, OnWindowLoaded still prefills the form but does not
        /// start token auto-login.
        /// </summary>
        public bool DisableAutoLogin { get; set; }
        /// <summary>
        /// Shown once as a dialog when the window loads, then cleared so it does not show again.
        /// </summary>
        public string TooltipMessageOnLoad { get; set; }

        public string GreenPopupMessageOnLoad { get; set; }
        /// <summary>
        /// Every assignment, even of the same value, posts a LOGIN_MODEL event and navigates
        /// LoginContentRegion to the view for that mode. It then refreshes the two computed
        /// properties that depend on the mode.
        /// </summary>
        public LoginType LoginType
        {
            get => loginType;
            set
            {
                SetProperty(ref loginType, value);
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_MODEL, new JObject { ["login_model"] = loginType.ToString() });
                // Needs _regionManager, which is why the constructor assigns it before choosing
                // the first mode.
                NavigateToConreteLogin(value.GetRegionNavigateConfig());
                RaisePropertyChanged("ForgetPsdVisibility");
                RaisePropertyChanged("Sign_in_text");
            }
        }
        private LoginType loginType;

        private string _phone;
        public string Phone { get => _phone; set => SetProperty(ref _phone, value); }
        private string _verificationCode;
        public string VerificationCode
        {
            get => _verificationCode;
            set
            {
                // Keeps digits only, so "12 3a4" becomes "1234". Regex.Replace throws
                // ArgumentNullException if null is ever assigned.
                value = Regex.Replace(value, @"[^\d]", @"");
                SetProperty(ref _verificationCode, value);
            }
        }


        private string _userName;
        public string UserName { get => _userName; set => SetProperty(ref _userName, value); }

        private string _inviteCodefirstlogin;
        public string InviteCodeFirstLogin { get => _inviteCodefirstlogin; set => SetProperty(ref _inviteCodefirstlogin, value); }
        
        /// <summary>
        /// Maps straight onto the PasswordBox, because PasswordBox.Password is not a dependency
        /// property and cannot be bound. When an account is remembered, the box holds a mask of
        /// dashes rather than the real password.
        /// </summary>
        public string Password
        {
            get
            {
                return passwordBox?.Password;
            }
            set
            {
                passwordBox.Password = value;//ет……仅保存成md5而不保存原密码, 按理来说不应该由外部来赋值, 否则会覆盖mask有效位以及md5密码，等于没用
            }
        }

        //登陆or连接
        private string _Sign_in_text;
        /// <summary>
        /// Only the password-based modes read as plain sign-in. Every other mode shows the combined
        /// sign-in/register label.
        /// </summary>
        public string Sign_in_text { get { if (LoginType == LoginType.ByAccount || LoginType == LoginType.ByJpUsername) return Language.Sign_in; else return Language.Sign_in_Register; } }

        /// <summary>
        /// MD5 of the remembered password, loaded by OnPasswordBoxLoaded. While it is non-empty,
        /// DoLogin sends it instead of hashing the box contents, and any edit to the box empties
        /// it.
        /// </summary>
        private string rememberedPsd = string.Empty;
        /// <summary>
        /// The same bytes go to every SecurityStorage encrypt and decrypt call in this class, so
        /// each file is written and read with matching entropy.
        /// </summary>
        private readonly byte[] Entropy = Encoding.Default.GetBytes(@"ENTROPY_PLACEHOLDER");
        private bool _isRemember;

        /// <summary>
        /// Turning remember off also turns auto-login off, keeping the rule that auto-login implies
        /// remember. The nested set cannot loop, because IsAutoLogin only touches IsRemember when
        /// it is set true.
        /// </summary>
        public bool IsRemember
        {
            get => _isRemember;
            set
            {
                SetProperty(ref _isRemember, value);
                if (!value && IsAutoLogin)
                {
                    IsAutoLogin = false;
                }
            }
        }

        /// <summary>
        /// Starts true. OnWindowLoaded only ORs stored flags into it, so it stays on unless
        /// something clears it before the window loads.
        /// </summary>
        private bool _isAutoLogin = true;

        /// <summary>
        /// Turning auto-login on forces remember on, the mirror of the IsRemember rule.
        /// </summary>
        public bool IsAutoLogin
        {
            get => _isAutoLogin;
            set
            {
                SetProperty(ref _isAutoLogin, value);
                if (value && !IsRemember)
                {
                    IsRemember = true;
                }
            }
        }


        /// <summary>
        /// Caption of the send-code button. After a successful send, both send-code methods replace
        /// it with a seconds countdown.
        /// </summary>
        private string _sendVerificationCodeTitle = Language.Send_Verification_Code;

        public string SendVerificationCodeTitle
        {
            get => _sendVerificationCodeTitle;
            set => SetProperty(ref _sendVerificationCodeTitle, value);
        }

        /// <summary>
        /// All commands are assigned once in the constructor and are never replaced, so bindings
        /// made at load stay valid.
        /// </summary>
        public ICommand LoginCmd { get; private set; }

        public ICommand RegistCmd { get; private set; }

        public ICommand SendVerificationCodeCmd { get; private set; }
        public ICommand EmailSendVerificationCodeCmd { get; private set; }
        public ICommand OnPasswordBoxLoadedCmd { get; private set; }

        public ICommand OnWindowLoadedCmd { get; private set; }


        /// <summary>
        /// Defaults to checked. Google login validates this property on its own before starting
        /// OAuth.
        /// </summary>
        bool _isCheckAgreement = true;

        public bool IsCheckAgreement
        {
            get => _isCheckAgreement;
            set => SetProperty(ref _isCheckAgreement, value);
        }

        /// <summary>
        /// Checkbox value that ProcessOemFirstRun applies to the settings auto-startup option. Its
        /// row stays collapsed unless the constructor's first-run check makes it visible.
        /// </summary>
        bool _isAutoStart = true;
        public bool IsAutoStart
        {
            get => _isAutoStart;
            set => SetProperty(ref _isAutoStart, value);
        }

        Visibility _isAutoStartVisibility = Visibility.Collapsed;
        public Visibility IsAutoStartVisibility
        {
            get => _isAutoStartVisibility;
            set => SetProperty(ref _isAutoStartVisibility, value);
        }

        public ICommand GoogleLoginCmd { get; private set; }

        string _VerificationCodeEmail;
        public string VerificationCodeEmail
        {
            get => _VerificationCodeEmail;
            set
            {

                // Same digit-only filter as VerificationCode, applied to the email code.
                value = Regex.Replace(value, @"[^\d]", @"");
                SetProperty(ref _VerificationCodeEmail, value);
            }
        }

        /// <summary>
        /// Only the password-based modes show the forgot-password link, matching Sign_in_text.
        /// </summary>
        public Visibility ForgetPsdVisibility { get { if (LoginType == LoginType.ByAccount || LoginType == LoginType.ByJpUsername) { return Visibility.Visible; } else { return Visibility.Collapsed; } } }
        public ICommand ForegetPsdCmd { get; private set; }

        //登录注册界面底部展示的联系我们URL根据版本显示不同的邮箱====国内为邮箱2===国际为邮箱
        public String ContectUsInfo
        {
            get
            {
                if (Config.AREA == "cn")
                {
                    return Language.ContectUs + Language.InternalEmail;
                }
                else
                {
                    return Language.ContectUs + Language.AbroadEmail;
                }
            }
        }

        int _ErrorCode = 0;








        internal async Task<(bool, string)> SteamSilentLogin()
        {
            string[] args = Environment.GetCommandLineArgs();
            bool IsSteamLogin = args.Length > 1 && args.Contains("steamlogin");
            bool IsRebootStart = args.Length > 1 && args.Contains("autoStartOnBoot");
            if (IsSteamLogin)
            {
                return await LoginBySteam();
            }

            // Only a token saved with auto-login on and holding a non-empty refresh token is
            // tried.
            Token token = SecurityStorage.DecryptDataFromIsolate<Token>(Const.IsoTokenFile, Entropy);
            if (token != null && token.IsAutoLogin && token.RefreshToken != null && token.RefreshToken.Length > 0)
            {
                Global.RefreshToken = token.RefreshToken;
                //开机启动，默认提前刷新延长时间
                if (await LoginByToken(IsRebootStart ? 5 : 1))
                {
                    return (true, string.Empty);
                };
            }
            var result = await LoginBySteam(false);
            //都登录失败打开steam对应appid的页面
            if (result.Item1)
            {
                return (true, string.Empty);
            }
            else
            {
                HyperlinkHelper.OpenLink($"steam://rungameid/{Config.STEAM_APP_ID}");
                // BeginInvokeShutdown only queues the shutdown, so the false result still reaches
                // the caller.
                Application.Current?.Dispatcher?.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
            return (false, string.Empty);

        }

        /// <summary>
        /// Initialises the Steamworks client for the configured app id, runs its callbacks once,
        /// and exchanges the Steam id and persona name for app tokens through the third-party login
        /// endpoint. A server error returns false with the code and message. isNeedUploadOnFail
        /// only controls the failure analytics sent when an exception is thrown.
        /// </summary>
        private async Task<(bool, string)> LoginBySteam(bool isNeedUploadOnFail = true)
        {

            try
            {
                SteamClient.Init(Config.STEAM_APP_ID, true);
                SteamClient.RunCallbacks();
                if (!SteamClient.IsValid)
                {
                    // No analytics are sent for an invalid client; the caller only gets the
                    // message.
                    return (false, "Steam client is not valid");
                }

                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN, new JObject { ["type"] = "Steam" });
                // The Steam platform type plus the id and name identify the player to the server,
                // which may register a new account.
                var responseBase = await LoginRequest.ThridPlatformLogin((int)ThirdPlatformType.Steam, SteamClient.SteamId.ToString(), SteamClient.Name);
                if (responseBase == null || responseBase.ErrorCode != 0)
                {
                    return (false, $"/api/callback/third_platform_login request failed: {responseBase?.ErrorCode}:{responseBase?.ErrorMessage}");
                }
                return await OnLoginSucess(responseBase.Data.AccessToken, responseBase.Data.RefreshToken, "Steam", responseBase?.Data.IsRegister);

            }
            catch (Exception e)
            {
                if (isNeedUploadOnFail)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = "Steam", ["error_msg"] = e.ToString() });
                    DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
                    {
                        { "is_register", false },
                        { "login_method", "steam" },
                        { "is_success", false },
                        { "error_msg", e.ToString() }
                    });
                }
                LogUtil.LogError($"Error : {e.Message}");
                return (false, "login by steam failed:$" + e.Message);
            }

        }



        /// <summary>
        /// Runs when the window is shown. It displays pending messages, starts the picture download
        /// off the UI thread and reports the page view. It then restores the saved phone, email and
        /// remember flags from the encrypted files. Unless DisableAutoLogin is set, it starts token
        /// auto-login without awaiting it, so the window stays usable and a manual login can cancel
        /// the attempt.
        /// </summary>
        async void OnWindowLoaded()
        {
            if (!string.IsNullOrWhiteSpace(TooltipMessageOnLoad))
            {
                DialogMessageBox.Show(TooltipMessageOnLoad);
                TooltipMessageOnLoad = string.Empty;
            }

            if (!string.IsNullOrEmpty(GreenPopupMessageOnLoad))
            {
                ModalDialogManager.ShowDialog(DialogType.GreenPopup, new GreenPopupInfo() { loginwnd = loginWnd, greenpopuptext = GreenPopupMessageOnLoad });
                TooltipMessageOnLoad = string.Empty;
            }

            // LoginPicConfigurate is async void, so Task.Run only starts it. Its image update
            // marshals back through the dispatcher.
            _ = Task.Run(()=> LoginPicConfigurate());
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_DISPLAY_PAGE);
            // 浏览登录页事件
            DataReporter.TrackEvent("ExposureLoginPage",  null);
            // These files are the ones OnLoginSucess writes, decrypted with the same Entropy
            // bytes. Any of them may be null when nothing was saved.
            var account = SecurityStorage.DecryptDataFromIsolate<Account>(Const.IsoAccountFile, Entropy);
            var token = SecurityStorage.DecryptDataFromIsolate<Token>(Const.IsoTokenFile, Entropy);

            Phone num = SecurityStorage.DecryptDataFromIsolate<Phone>(Const.IsPhoneFile, Entropy);

            Email mail = SecurityStorage.DecryptDataFromIsolate<Email>(Const.IsEmailFile, Entropy);


            // A saved account file turns remember on. Values that are already true are never
            // turned off here.
            IsRemember = IsRemember || account != null;
            // Because _isAutoLogin starts true, this stays true unless it was cleared before load;
            // an absent account or token counts as true. Setting it true also forces IsRemember
            // on.
            IsAutoLogin = IsAutoLogin || (account?.IsAutoLogin ?? true) || ((token?.IsAutoLogin) ?? true);
            if (num != null)
            {
                // A stored value only replaces the field when it is non-empty.
                Phone = string.IsNullOrEmpty(num.PhoneNumber) ? Phone : num.PhoneNumber;
            }

            if (mail != null)
            {
                Email = string.IsNullOrEmpty(mail.EmailAddress) ? Email : mail.EmailAddress;


            }


            // Uses the default of 60 retries, which means up to 61 refresh calls 5 seconds apart,
            // about five minutes in all.
            if (!DisableAutoLogin && token != null && token.IsAutoLogin && token.RefreshToken != null && token.RefreshToken.Length > 0)
            {
                Global.RefreshToken = token.RefreshToken;
                    _ = LoginByToken();
            }

        }
        /// <summary>
        /// Runs on each Loaded event of the box but acts only the first time. With a remembered
        /// account it fills the user name and keeps the stored MD5 in rememberedPsd. It shows
        /// dashes matching the saved length, so PasswordLength 8 gives "--------" and the real
        /// password never enters the box.
        /// </summary>
        private void OnPasswordBoxLoaded(PasswordBox psb)
        {
            if (passwordBox != null)
            {
                return;
            }

            passwordBox = psb;
            Account account = SecurityStorage.DecryptDataFromIsolate<Account>(Const.IsoAccountFile, Entropy);
            IsRemember = IsRemember || account != null;
            if (account != null && IsRemember)
            {
                UserName = account.UserName;
                rememberedPsd = account.Password;
                var pwdMask = string.Empty.PadRight(account.PasswordLength, '-');
                Password = pwdMask;
            }
            // The handler is attached only after the mask is written, so writing the mask does not
            // wipe it. Removing before adding keeps a single subscription.
            passwordBox.PasswordChanged -= PasswordBoxPasswordChanged;
            passwordBox.PasswordChanged += PasswordBoxPasswordChanged;

        }

        /// <summary>
        /// Refreshes the stored token through a Polly retry pipeline and, on success, completes
        /// login with the new tokens. It first cancels any earlier auto-login; DoLogin and the
        /// window close then cancel the new source. Returns false on failure, on cancellation or on
        /// any exception.
        /// </summary>
        private async Task<bool> LoginByToken(int maxRetryAttempts = 60)
        {
            try
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN, new JObject { ["type"] = "Token" });
                autoLoginCancelToken?.Cancel();
                autoLoginCancelToken?.Dispose();
                autoLoginCancelToken = new CancellationTokenSource();
                var ctn = autoLoginCancelToken.Token;
                // Retries at a constant 5 seconds, without jitter, while not cancelled and either
                // the network reports unavailable or the code is neither 0 nor 50004. A null
                // response is retried because null differs from both codes, while 50004 ends the
                // retries at once. With 60 attempts that is up to 61 calls.
                ResiliencePipeline resiliencePipeline = new ResiliencePipelineBuilder().AddRetry(new RetryStrategyOptions
                {
                    ShouldHandle = new PredicateBuilder().HandleResult(res =>
                    {
                        HttpBaseResponse<RefreshToken.Response> response = res as HttpBaseResponse<RefreshToken.Response>;
                        return !ctn.IsCancellationRequested && ((response?.ErrorCode != 0 && response?.ErrorCode != 50004) ||
                            !NetworkInterface.GetIsNetworkAvailable());
                    }),
                    OnRetry = args =>
                    {
                        LogUtil.LogInfo($"try auto login",true);
                        return default;
                    },
                    BackoffType = DelayBackoffType.Constant,
                    Delay = TimeSpan.FromSeconds(5),
                    MaxRetryAttempts = maxRetryAttempts,
                    UseJitter = false
                }).Build();


                // One attempt. Each failed attempt is logged and reported, so a long retry run
                // posts one failure event per attempt. Code 50004 also deletes the stored token
                // file, so later starts do not try that token again.
                async ValueTask<HttpBaseResponse<RefreshToken.Response>> LoginFunc(System.Threading.CancellationToken token)
                {
                    var responseBase = await RefreshToken.Refresh(0);
                    if (responseBase == null || responseBase.ErrorCode != 0 || responseBase.Data == null)
                    {
                        if (responseBase?.ErrorCode == 50004)
                        {
                            SecurityStorage.DeleteIsolateFile(Const.IsoTokenFile);
                        }
                        LogUtil.LogInfo($"refresh token failed:{responseBase?.ErrorCode},{responseBase?.ErrorMessage}",true);
                        VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = "Token", ["error_code"] = responseBase?.ErrorCode, ["error_msg"] = responseBase?.ErrorMessage });
                        DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
                        {
                            { "is_register", false },
                            { "login_method", "token" },
                            { "is_success", false },
                            { "error_code", responseBase?.ErrorCode ?? -1 },
                            { "error_msg", responseBase?.ErrorMessage ?? ""}
                        });
                    }
                    return responseBase;
                }
                var loginResponse = await resiliencePipeline.ExecuteAsync((Func<System.Threading.CancellationToken, ValueTask<HttpBaseResponse<RefreshToken.Response>>>)LoginFunc, ctn);
                // Cancellation is checked again because, once cancelled, the predicate stops
                // retrying and the pipeline returns whatever the last attempt produced.
                if (loginResponse?.ErrorCode != 0 || ctn.IsCancellationRequested)
                {
                    //拿不到用户信息跳转回注册页面
                    return false;
                }

                // The "token" type makes OnLoginSucess rewrite the token file with the new refresh
                // token; it is deleted again right after if IsAutoLogin is off. Passing false as
                // isregister keeps the register events from firing.
                return (await OnLoginSucess(loginResponse.Data.AccessToken, loginResponse.Data.RefreshToken, loginTpye: "token",false)).Item1;
            }
            catch (Exception e)
            {
                // Cancellation that surfaces as TaskCanceledException is expected and is not
                // logged.
                if (e is not System.Threading.Tasks.TaskCanceledException)
                {
                    LogUtil.LogError(e, "autologin error");
                }
                return false;
            }
        }

        /// <summary>
        /// Any edit to a masked remembered password wipes the box, including the keystroke that
        /// caused it. It also drops the stored hash, so DoLogin hashes whatever is typed next.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(rememberedPsd))
            {
                passwordBox.Clear();
                rememberedPsd = string.Empty;
            }
        }

        /// <summary>
        /// In _buildin channels a first-run config flag decides whether the auto-start option is
        /// shown and later applied. The first login mode comes from the area and the last
        /// successful login type: cn defaults to phone and uses account only if that was stored
        /// last, and every other area uses email. Commands are created here, and two
        /// event-aggregator subscriptions are added that OnLoginWndClosed removes.
        /// </summary>
        public LoginViewModel(IRegionManager regionManager, Window wnd)
        {
            if (Global.Channel.Value.Contains("_buildin"))
            {
                bool isFirstRunByJpEditionBuild;
                // An absent value reads as "true". An unparsable one leaves the flag false,
                // because TryParse sets false when it fails.
                _ = bool.TryParse(ConfigManager.Read("IsAppFirstRunBy0.1.7.2") ?? "true", out isFirstRunByJpEditionBuild);
                IsAutoStartVisibility = isFirstRunByJpEditionBuild == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                isNeedProcessOemFirstRun = isFirstRunByJpEditionBuild;//首次登录界面是否进行OEM自启动处理, 在与OEM登录界面复用的情况下进行此判断来区分
            }
            _regionManager = regionManager;
            var loginSucceedType = SecurityStorage.DecryptDataFromIsolate<LoginSucceedType>(Const.IsLoginTypeFile, Entropy);
            //default
            if (Config.AREA == "cn" && (loginSucceedType == null || string.IsNullOrEmpty(loginSucceedType.LoginType) || loginSucceedType.LoginType == "byphone"))
            {
                LoginType = LoginType.ByPhone;
            }
            else if (Config.AREA == "cn" && loginSucceedType.LoginType == "byaccount")
            {
                LoginType = LoginType.ByAccount;
            }
            else if (Config.AREA != "cn")
            {
                LoginType = LoginType.ByEmail;
            }
            else
            {
                LoginType = LoginType.ByPhone;
            }

            loginWnd = wnd;
            LoginSucceedToCloseLoginWnd = false;
            if (loginWnd != null)
            {
                loginWnd.Closed += OnLoginWndClosed;
            }
            validator = new LoginViewModelValidator();
            LoginCmd = new AsyncDelegateCommand(DoLogin);
            RegistCmd = new DelegateCommand<Window>(ShowRegister);
            SendVerificationCodeCmd = new AsyncDelegateCommand(SendVerificationCode);
            EmailSendVerificationCodeCmd = new AsyncDelegateCommand(EmailSendVerificationCode);
            OnPasswordBoxLoadedCmd = new Prism.Commands.DelegateCommand<PasswordBox>(OnPasswordBoxLoaded);
            OnWindowLoadedCmd = new Prism.Commands.DelegateCommand(OnWindowLoaded);
            GoogleLoginCmd = new Prism.Commands.DelegateCommand(OnGoogleLogin);
            ForegetPsdCmd = new DelegateCommand<Window>(ForegetPsd);
            // Shows the cached or bundled picture immediately; LoginPicConfigurate may replace it
            // once the window has loaded.
            GetLoginPic();
            Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(Global.Container).GetEvent<QQOrWXLoginEvent>().Subscribe(QQOrWXLoginSuccess);
            Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(Global.Container).GetEvent<GetUserInfoCloseLoginWnd>().Subscribe(LoginWndClose);
        }

        /// <summary>
        /// Clears and revalidates a single property by name and records each failure under the
        /// property the rule reports. Returns true when the property passes.
        /// </summary>
        private bool ValidateProperty(string propertyName)
        {
            ClearError(propertyName);
            ValidationResult validateResult = validator.Validate(this, options => options.IncludeProperties(propertyName));
            if (!validateResult.IsValid)
            {
                foreach (ValidationFailure failure in validateResult.Errors)
                {
                    SetError(failure.PropertyName, failure.ErrorMessage);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates only Phone, then asks the server to send a code to it. On success it runs a
        /// 60-second countdown in the button caption, Resend(60S) down to Resend(1S) about one
        /// second apart, then Resend. Server errors are shown under VerificationCode.
        /// </summary>
        private async Task SendVerificationCode()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE);
            ClearAllErrors();
            ValidationResult validateResult = validator.Validate(this, options => options.IncludeProperties("Phone"));
            if (!validateResult.IsValid)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = "手机号不合规 " + Phone, ["phone"] = Phone });
                foreach (ValidationFailure failure in validateResult.Errors)
                {
                    SetError(failure.PropertyName, failure.ErrorMessage);
                }
                return;
            }
            HttpBaseResponse<VerificationCodeRequest.Response> responseResult = await VerificationCodeRequest.SendAsync(Phone);
            if (responseResult.ErrorCode != 0)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = $"code : {responseResult.ErrorCode} msg: {responseResult.ErrorMessage}", ["phone"] = Phone });
                SetError("VerificationCode", responseResult.ErrorMessage);
                return;
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_SUCCEED, new JObject { ["phone"] = Phone });
                for (int times = 60; times > 0; times--)
                {
                    SendVerificationCodeTitle = Language.Resend + $"({times}S)";
                    await Task.Delay(1000);
                }
                SendVerificationCodeTitle = Language.Resend;
            }
        }
        /// <summary>
        /// Email counterpart of SendVerificationCode. It validates only Email, sends through
        /// SendAsyncEmail and runs the same caption countdown; server errors are also shown under
        /// VerificationCode.
        /// </summary>
        private async Task EmailSendVerificationCode()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_EMAIL);
            ClearAllErrors();
            ValidationResult validateResult = validator.Validate(this, options => options.IncludeProperties("Email"));
            if (!validateResult.IsValid)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_EMAIL_FAILURE, new JObject { ["error_msg"] = "邮箱不合规" + Email });
                foreach (ValidationFailure failure in validateResult.Errors)
                {
                    SetError(failure.PropertyName, failure.ErrorMessage);
                }
                return;
            }
            HttpBaseResponse<VerificationCodeRequest.Response> responseResult = await VerificationCodeRequest.SendAsyncEmail(Email);
            if (responseResult.ErrorCode != 0)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = $"code : {responseResult.ErrorCode} msg: {responseResult.ErrorMessage}", ["email"] = Email });
                SetError("VerificationCode", responseResult.ErrorMessage);
                return;
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_EMAIL_SUCCEED, new JObject { ["email"] = Email });
                for (int times = 60; times > 0; times--)
                {
                    SendVerificationCodeTitle = Language.Resend + $"({times}S)";
                    await Task.Delay(1000);
                }
                SendVerificationCodeTitle = Language.Resend;
            }
        }

        /// <summary>
        /// Copies the IsAutoStart checkbox into the settings view model's auto-startup option on
        /// the first run of a _buildin channel. DoLogin and the QQ/WeChat handler call it before
        /// logging in, so it takes effect even if that login then fails.
        /// </summary>
        private void ProcessOemFirstRun()
        {
            if (isNeedProcessOemFirstRun)
            {
                Prism.Ioc.IContainerProviderExtensions.Resolve<SetViewModel>(Global.Container).IsAutoStartup = IsAutoStart;
            }
        }

        //登陆or连接
        private async Task DoLogin()
        {
            // A manual login supersedes any running token auto-login, so that source is cancelled
            // and dropped before anything else.
            autoLoginCancelToken?.Cancel();
            autoLoginCancelToken?.Dispose();
            autoLoginCancelToken = null;
            ClearAllErrors();
            ProcessOemFirstRun();
            // Validates the whole form and shows every failure before deciding whether to stop.
            ValidationResult validateResult = validator.Validate(this);

            foreach (ValidationFailure failure in validateResult.Errors)
            {
                SetError(failure.PropertyName, failure.ErrorMessage);
            }

            if (!validateResult.IsValid)
            {
                return;
            }
            HttpBaseResponse<Response> responseBase = null;
            // The distribution source from the app configuration accompanies both code-based
            // logins.
            string distributionSource = Prism.Ioc.IContainerProviderExtensions.Resolve<IConfigReaderProvider>(Global.Container).GetConfig().DistributionSource;
            if (LoginType == LoginType.ByPhone)
            {
                responseBase = await LoginRequest.LoginByPhoneCode(null, Phone, VerificationCode,distributionSource);
            }

            //有账号就加密，没账号就为空
            string md5Password = "";
            // If the box has never loaded, Password is null and an empty hash string is passed on.
            if (Password != null)
            {
                //如果是自动登录的情况密码与上次保存的形同，则只保存上一次的md5(记住的密码不需要再加密一次，所以仅在此处)
                md5Password = !string.IsNullOrEmpty(rememberedPsd) ? rememberedPsd : MD5Helper.CalculateStringMd5(Password);
            }
            if (LoginType == LoginType.ByAccount && Config.AREA == "cn")
            {
                LoginUsernameType loginUsernameType = LoginUsernameType.Username;
                //判断所输入账号是手机号或邮箱
                if (Config.AREA == "cn" && Regex.IsMatch(UserName, @"^1[0-9]{10}$"))
                {
                    loginUsernameType = LoginUsernameType.Phone;
                }
                else if (Config.AREA == "cn" && Regex.IsMatch(UserName, @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                {
                    loginUsernameType = LoginUsernameType.Email;
                }
                switch (loginUsernameType)
                {
                    case LoginUsernameType.Phone:
                        responseBase = await LoginRequest.LoginByPhone(UserName, md5Password);
                        break;
                    case LoginUsernameType.Email:
                        responseBase = await LoginRequest.LoginByEmail(UserName, md5Password);
                        break;
                    default:
                        responseBase = await LoginRequest.LoginByName(UserName, md5Password);
                        break;
                }
            }


            // Outside cn every login is by email code whatever LoginType is, and it replaces any
            // response set above.
            if (Config.AREA != "cn")
            {
                responseBase = await LoginRequest.LoginByEmailCode(null, Email, VerificationCodeEmail,distributionSource);
            }


            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN, new JObject { ["type"] = LoginType.ToString() });
            // A non-zero code ends the login here. It is reported, turned into a message and shown
            // under the field that fits the mode.
            if (responseBase?.ErrorCode != 0)
            {
                DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
                {
                    { "is_register", false },
                    { "login_method", Config.AREA == "cn" ? LoginType == LoginType.ByPhone ? "phone" : "account" : "email"},
                    { "is_success", false },
                    { "error_code", responseBase.ErrorCode },
                    { "error_msg", responseBase.ErrorMessage }
                });
                string errorMsg = responseBase.ErrorMessage;
                // These three codes are replaced with the localized no-internet message; every
                // other code shows the server's text.
                if (responseBase.ErrorCode == 11001 || responseBase.ErrorCode == 10060 || responseBase.ErrorCode == 10054)
                {
                    errorMsg = Language.YourDeviceIsNotConnectedToTheInternetPleaseCheckTheNetworkConnectionAndTryAgain;
                }
                if (Config.AREA == "cn")
                {
                    SetError(LoginType == LoginType.ByPhone ? "VerificationCode" : "Password", errorMsg);
                    // With remember on, code 41101 also deletes the saved account file, so the
                    // next load does not prefill it.
                    if (IsRemember && responseBase.ErrorCode == 41101)
                    {
                        SecurityStorage.DeleteIsolateFile(Const.IsoAccountFile);
                    }
                    VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject
                    {
                        ["type"] = LoginType == LoginType.ByPhone ? "phone" : "account",
                        ["phone"] = LoginType == LoginType.ByPhone ? Phone : UserName,
                        ["error_code"] = responseBase.ErrorCode,
                        ["error_msg"] = responseBase.ErrorMessage
                    });
                }
                else
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject
                    {
                        ["type"] = "GlobalEmail",
                        ["email"] = Email,
                        ["error_code"] = responseBase.ErrorCode,
                        ["error_msg"] = responseBase.ErrorMessage
                    });

                    SetError("VerificationCodeEmail", errorMsg);
                }
                return;
            }
            if (responseBase != null && responseBase.Data.IsRegister == true)
            {
                // 发送成功注册的埋点
                VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_SUCCESS, new JObject
                {
                    ["from"] = LoginType.ToString()
                });


            }

            LogUtil.LogInfo($"user click to login sucess", true);
            // Only account logins supply md5Password, which OnLoginSucess saves with the account
            // when remember is on. The type is "phone" or "account", and email-code logins outside
            // cn also pass "account".
            _ = await OnLoginSucess(responseBase.Data.AccessToken, responseBase.Data.RefreshToken, loginTpye: LoginType == LoginType.ByPhone ? "phone" : "account", isregister: responseBase?.Data.IsRegister, md5Password);


        }


        /// <summary>
        /// Closes the login window before opening the modal register dialog. That close runs
        /// OnLoginWndClosed while LoginSucceedToCloseLoginWnd still holds its old value, so the
        /// handler reports the page close and drops the event subscriptions. If registration
        /// returned tokens, they are completed through OnLoginSucess as a registered login.
        /// </summary>
        private async void ShowRegister(Window wnd)
        {
            wnd.Close();
            var registered = (ModalDialogManager.ShowDialog(DialogType.Regist) as RegisterViewModel)?.Registered;
            // 注册成功, 或关闭注册窗口后在重新打开的登录窗口登录成功
            LoginSucceedToCloseLoginWnd = !string.IsNullOrEmpty(Global.Token);
            if (registered != null)
            {
                await OnLoginSucess(registered.AccessToken, registered.RefreshToken, "register", true);
            }
        }

        /// <summary>
        /// Ignores an empty region name or an absent region manager. LoginContentRegion hosts the
        /// form for the chosen mode.
        /// </summary>
        private void NavigateToConreteLogin(string region)
        {
            if (_regionManager != null && !string.IsNullOrEmpty(region))
            {
                _regionManager.RequestNavigate("LoginContentRegion", region);
            }
        }

        /// <summary>
        /// Checks only the agreement box, then runs the Google OAuth flow with a fresh cancellation
        /// source. A second click or closing the window cancels the earlier flow, and its result is
        /// then dropped. OAuth and server errors are logged, reported and shown in a dialog;
        /// otherwise the returned tokens complete the login.
        /// </summary>
        private  async void OnGoogleLogin()
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN, new JObject { ["type"] = "google" });
            ClearAllErrors();

            ValidationResult validateResult = validator.Validate(this, options => options.IncludeProperties("IsCheckAgreement"));
            foreach (ValidationFailure failure in validateResult.Errors)
            {
                SetError(failure.PropertyName, failure.ErrorMessage);
            }
            if (!validateResult.IsValid)
            {
                return;
            }
            cancelToken?.Cancel();
            cancelToken?.Dispose();
            cancelToken = new CancellationTokenSource();
            var ct = cancelToken.Token;
            OAuthResult result = await GoogleOauth.DoOAuthAsync(ct);
            // Checked after the await because the flow may finish after it has been superseded.
            if (ct.IsCancellationRequested)
            {
                return;
            }
            if (!string.IsNullOrEmpty(result.ErrorMsg))
            {
                LogUtil.LogError(result.ErrorMsg);
                DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
                {
                    { "is_register", false },
                    { "login_method", "google" },
                    { "is_success", false },
                    { "error_msg", result.ErrorMsg }
                });
                DialogMessageBox.Show(result.ErrorMsg);
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = "google", ["error_msg"] = result.ErrorMsg });
                return;
            }

            // The server exchanges the state, authorization code, redirect URI and PKCE code
            // verifier from the browser flow for app tokens.
            HttpBaseResponse<Response> responseBase = await OAuth.GoogleLogin(result.State, result.Code, result.RedirectUri, result.CodeVerifier);
            if (responseBase != null && responseBase.ErrorCode != 0)
            {
                LogUtil.LogError($"call googlelogin failed,{responseBase.ErrorCode}:{responseBase.ErrorMessage}");
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = "google", ["error_msg"] = responseBase.ErrorMessage });
                DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
                {
                    { "is_register", false },
                    { "login_method", "google" },
                    { "is_success", false },
                    { "error_msg", result.ErrorMsg },
                    { "error_code", responseBase.ErrorCode }
                });
                DialogMessageBox.Show(responseBase.ErrorMessage);
                return;
            }

            await OnLoginSucess(responseBase.Data.AccessToken, responseBase.Data.RefreshToken, "google", isregister: responseBase?.Data.IsRegister);
        }

        /// <summary>
        /// Handler for QQOrWXLoginEvent, which arrives with tokens already obtained. The name of
        /// the type enum becomes the login type string.
        /// </summary>
        private async void QQOrWXLoginSuccess(QQOrWXLoginInfo qqorwxlogininfo)
        {
            ProcessOemFirstRun();
            _ = await OnLoginSucess(qqorwxlogininfo.AccessToken, qqorwxlogininfo.RefreshToken, loginTpye: qqorwxlogininfo.type.ToString(), isregister: qqorwxlogininfo.IsRegister);
        }


        /// <summary>
        /// Common completion for every login path. It publishes the tokens globally, persists what
        /// the flags allow, pulls the user profile and reports analytics. On success it publishes
        /// LogInEvent and closes the window. The returned bool is the profile pull result, so the
        /// tokens are stored even when it is false.
        /// </summary>
        private async Task<(bool, string)> OnLoginSucess(string token, string refreshToken, string loginTpye, bool? isregister, string md5Password = null)
        {
            Global.Token = token;
            Global.RefreshToken = refreshToken;
            // A cn phone-code login remembers the phone number and makes phone the default mode
            // next time.
            if (Config.AREA == "cn" && loginTpye == "phone")
            {
                SecurityStorage.EncryptToIsolated<Phone>(new Phone { PhoneNumber = Phone }, Const.IsPhoneFile, Entropy);
                SecurityStorage.EncryptToIsolated<LoginSucceedType>(new LoginSucceedType { LoginType = "byphone" }, Const.IsLoginTypeFile, Entropy);
            }
            // With remember on, account logins save the name, the password hash, the password
            // length for the mask and the auto-login flag. When the remembered mask was left
            // untouched, Password.Length is the mask length, so the saved length carries over
            // unchanged.
            if (IsRemember && Config.AREA == "cn" && loginTpye == "account")
            {
                SecurityStorage.EncryptToIsolated<Account>(new Account { UserName = UserName, Password = md5Password, PasswordLength = Password.Length, IsAutoLogin = IsAutoLogin }, Const.IsoAccountFile, Entropy);
                SecurityStorage.EncryptToIsolated<LoginSucceedType>(new LoginSucceedType { LoginType = "byaccount" }, Const.IsLoginTypeFile, Entropy);
            }
            // Outside cn the email address and email mode are saved for every login type, Google
            // and Steam included.
            if (Config.AREA != "cn")
            {
                SecurityStorage.EncryptToIsolated<LoginSucceedType>(new LoginSucceedType { LoginType = "byemail" }, Const.IsLoginTypeFile, Entropy);
                SecurityStorage.EncryptToIsolated<Email>(new Email { EmailAddress = Email }, Const.IsEmailFile, Entropy);

            }
            // Token logins rewrite the file with the new refresh token. The delete below still
            // removes it when auto-login is off.
            if (loginTpye == "token" || IsAutoLogin)
            {
                SecurityStorage.EncryptToIsolated(new Token { RefreshToken = refreshToken, IsAutoLogin = IsAutoLogin }, Const.IsoTokenFile, Entropy);
            }

            // Clearing runs after saving, so turning remember off also removes an account saved by
            // an earlier login.
            if (!IsRemember)
            {
                SecurityStorage.DeleteIsolateFile(Const.IsoAccountFile);
            }

            if (!IsAutoLogin)
            {
                SecurityStorage.DeleteIsolateFile(Const.IsoTokenFile);
            }
            (bool success, string errorMsg) = await UserProfileManager.Instance.PullUserProfile();
           
            // A null isregister counts as a registration here, so any caller that passes null
            // still posts REGISTER_SUCCESS.
            if (isregister.GetValueOrDefault(true))
            {
                // 发送成功注册的埋点
                VolcDataRequestManager.Instance.Post(VolcEvents.REGISTER_SUCCESS, new JObject
                {
                    //登录类型：邮箱、Googgle登录等
                    ["from"] = loginTpye,
                    //是否是注册登录
                    ["is_register"] = isregister
                });


            }
            if (success)
            {

                // 发送成功登录的埋点
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_SUCCESS, new JObject
                {
                    ["type"] = loginTpye,
                    ["is_register"] = isregister,
                });


                // LoginSuccess is tracked only for logins that did not register; ResultLogin below
                // is tracked for all of them.
                if (isregister != true)
                {
                    DataReporter.TrackEvent("LoginSuccess",  new Dictionary<string, object>
                    {
                        { "is_register", isregister ?? false },
                        { "login_method", loginTpye },
                        { "is_success", success },
                        { "error_msg", string.IsNullOrEmpty(errorMsg) ? "" : $"获取用户信息失败:{errorMsg}" }
                    });

                }


                LogUtil.LogInfo($"load user info success,loginType:{loginTpye}", true);
                Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(Global.Container).GetEvent<LogInEvent>().Publish();
                // The flag is set before Close, so OnLoginWndClosed treats this as a successful
                // close.
                LoginSucceedToCloseLoginWnd = true;
                loginWnd?.Close();
                // New accounts get the user-info popup on the UI thread. When it returns a result
                // and the first-run key is false, the settings dialog opens with the "role"
                // argument.
                if (isregister == true)
                {
                    //先显示设置界面再显示注册之后弹框
                    Application.Current.Dispatcher.Invoke(() => {
                        if (ModalDialogManager.ShowDialog(DialogType.UserInfoCollectionPopup, Global.UserName) != null)
                        {
                            if (!Prism.Ioc.IContainerProviderExtensions.Resolve<IConfigReaderProvider>(Prism.Ioc.ContainerLocator.Container).GetConfig().IsFirstRunKey)
                            {
                                ModalDialogManager.ShowDialog(DialogType.Set, "role");
                            }
                            
                        }
                    }
                    ) ;
                }
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_FAILURE, new JObject { ["type"] = loginTpye, ["error_msg"] = "获取用户信息失败" });
            }
            DataReporter.TrackEvent("ResultLogin",  new Dictionary<string, object>
            {
                { "is_register", isregister ?? false },
                { "login_method", loginTpye },
                { "is_success", success },
                { "error_msg", string.IsNullOrEmpty(errorMsg) ? "" : $"获取用户信息失败:{errorMsg}" }
            });
            return (success, errorMsg);
        }


        /// <summary>
        /// Handler for GetUserInfoCloseLoginWnd. It closes the window as a success, so no
        /// close-page event is sent.
        /// </summary>
        private void LoginWndClose()
        {
            LoginSucceedToCloseLoginWnd = true;
            loginWnd?.Close();
        }
        /// <summary>
        /// Runs whenever the window closes. A close not marked as successful reports
        /// LOGIN_CLOSE_PAGE and blocks until PostAsync completes; running it on the thread pool
        /// keeps its continuations off the blocked UI thread. Both cancellation sources are then
        /// cancelled, stopping auto-login and any pending Google flow. Both subscriptions are
        /// removed, so a later window does not receive this instance's handlers.
        /// </summary>
        private void OnLoginWndClosed(object sender, EventArgs e)
        {
            if (!LoginSucceedToCloseLoginWnd)
            {
                //据服务端统一修改为立即返回
                Task.Run(() => VolcDataRequestManager.Instance.PostAsync(VolcEvents.LOGIN_CLOSE_PAGE)).Wait();
            }
            cancelToken?.Cancel();
            cancelToken?.Dispose();
            autoLoginCancelToken?.Cancel();
            autoLoginCancelToken?.Dispose();
            Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(Global.Container).GetEvent<QQOrWXLoginEvent>().Unsubscribe(QQOrWXLoginSuccess);
            Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(Global.Container).GetEvent<GetUserInfoCloseLoginWnd>().Unsubscribe(LoginWndClose);
            if (loginWnd != null)
            {
                loginWnd.Closed -= OnLoginWndClosed;
            }
        }
        /// <summary>
        /// Publishes CloseUpdateOrVerifyAccountWindow so any such open window closes. It then opens
        /// the verify-account page in forgot-password mode with no token or prefilled values,
        /// passing the login window along.
        /// </summary>
        private void ForegetPsd(Window wnd)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.FWD);
            var container = Prism.Ioc.ContainerLocator.Container;
            if (container != null)
            {
                Prism.Ioc.IContainerProviderExtensions.Resolve<IEventAggregator>(container)?.GetEvent<CloseUpdateOrVerifyAccountWindow>()?.Publish();
            }

            ModalDialogManager.ShowDialog(DialogType.VerifyAccountPage, new SetViewModel.VerifyPageInfo { VerifyTypeInfo = SetViewModel.VerifyTypeNum.ForgetPassword, VerifyToken = null, PhoneInfo = null, EmailInfo = null, PasswordInfo = null, SetWindow = this.loginWnd });
        }
        #region 登录背景图

        //背景图地址
        public System.Windows.Media.ImageSource LoginPicSource
        {
            get
            {
                return _loginpicsource;
            }
            set
            {
                SetProperty(ref _loginpicsource, value);
            }
        }
        /// <summary>
        /// Initial picture chosen by product type before GetLoginPic runs; tx_mascot builds have
        /// their own bundled image.
        /// </summary>
        System.Windows.Media.ImageSource _loginpicsource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri((Config.ProductType == Config.ProductChannel.tx_mascot) ? "/Assets/Images/Static/LoginPic_TXMascot.png" : "/Assets/Images/Static/LoginPic.png", System.UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Synchronous first choice of background. The folder name comes from
        /// Global.LoginLatestSource, or else from the saved config value, which is then copied into
        /// Global. With the current language this gives &lt;login pic dir&gt;/&lt;Unix
        /// seconds&gt;/&lt;lan&gt;.txt holding base64 image data. An absent file, or any read or
        /// decode error, falls back to the bundled picture.
        /// </summary>
        public void GetLoginPic()
        {
            //1.从本地路径如果能找到文件夹展示图片#/Cache/Img/{endtime}/{language}.txt

            try
            {
                var latestPicFilePath = string.Empty;

                //优先读取内存中的值（时间）
                if (!string.IsNullOrEmpty(Global.LoginLatestSource))
                {

                    latestPicFilePath = Path.Combine(FileHelper.GetLoginPicDir(), Global.LoginLatestSource, AuthorizeManager.Instance.Lan + ".txt");
                }
                else
                {


                    //再从本地配置读取登录图片信息（时间）
                    if (!string.IsNullOrEmpty(ConfigManager.Read(LoginLatestSourceKey)))
                    {
                        Global.LoginLatestSource = ConfigManager.Read(LoginLatestSourceKey);
                        latestPicFilePath = Path.Combine(FileHelper.GetLoginPicDir(), Global.LoginLatestSource, AuthorizeManager.Instance.Lan + ".txt");

                    }

                }

                //使用本地上次缓存图片登录
                if (!string.IsNullOrEmpty(latestPicFilePath) && File.Exists(latestPicFilePath))
                {
                    // The file holds the base64 text written by DownloadAndEncodeImageAsync.
                    LoginPicSource = ConvertBase64ToImageSource(File.ReadAllText(latestPicFilePath));

                }
                else
                {
                    LoginPicSource = (Config.ProductType == Config.ProductChannel.tx_mascot) ? new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic_TXMascot.png", System.UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic.png", System.UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception ex)
            {
                LoginPicSource = (Config.ProductType == Config.ProductChannel.tx_mascot) ? new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic_TXMascot.png", System.UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic.png", System.UriKind.RelativeOrAbsolute));
                LogUtil.LogError(ex, "log Pic Error:");
            }


        }

        /// <summary>
        /// 【本地下载】下载登录图片并保存
        /// </summary>
        public async void LoginPicConfigurate()
        {
            //拉网络数据先缓存数据

            var res = await LoginRequest.GetLoginPicAsync();
            // Asks the server for the current login picture set and reports a failed request.
            // End_Time becomes the folder name in Unix seconds, so every language file of one set
            // lands in the same folder. The image for the current language is awaited, the other
            // two start without waiting, and the awaited path alone decides the background.
            if (res == null || res.ErrorCode != 0)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOGIN_PIC_LOAD_ERROR, new JObject { ["errorcode"] = res?.ErrorCode, ["errormsg"] = res?.ErrorMessage });
                return;
            }

            if (res.ErrorCode == 0)
            {
                //如果没有返回时间
                if (string.IsNullOrEmpty(res.Data.End_Time))
                {
                    // Without an end time there is no folder name, so nothing is downloaded or
                    // swept.
                    return;
                }
                
                //下载后保存到文件夹下在/#/Cache/{endtime}/{language}.txt
                string filepath = string.Empty;
                // The string carries no offset, so DateTimeOffset.ParseExact applies the local
                // offset. ClearExpiredDirectory parses the same way, so folder names stay
                // comparable.
                DateTimeOffset datetimeoffset = DateTimeOffset.ParseExact(res.Data.End_Time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces);
                try
                {


                    //1.优先下载当前语言图片并展示
                    if (AuthorizeManager.Instance.Lan == "zh")
                    {
                        // Image_url serves zh, Image_url_ja serves ja and Image_url_en serves en;
                        // the same mapping holds in each branch.
                        filepath = await DownLoadPic(res.Data.Image_url, lan: "zh", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());

                        //其他语言异步下载
                        DownLoadPicAsync(res.Data.Image_url_ja, lan: "ja", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                        DownLoadPicAsync(res.Data.Image_url_en, lan: "en", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                    }
                    else if (AuthorizeManager.Instance.Lan == "ja")
                    {
                        //其他语言异步下载
                        DownLoadPicAsync(res.Data.Image_url, lan: "zh", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                        filepath = await DownLoadPic(res.Data.Image_url_ja, lan: "ja", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                        DownLoadPicAsync(res.Data.Image_url_en, lan: "en", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                    }
                    else if (AuthorizeManager.Instance.Lan == "en")
                    {
                        //其他语言异步下载
                        DownLoadPicAsync(res.Data.Image_url, lan: "zh", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                        DownLoadPicAsync(res.Data.Image_url_ja, lan: "ja", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                        filepath = await DownLoadPic(res.Data.Image_url_en, lan: "en", endtime: datetimeoffset.ToUnixTimeSeconds().ToString());
                    }



                }
                catch (Exception ex) { filepath = string.Empty; LogUtil.LogError(ex.ToString()); }

                //*主线程处理
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //切换新的背景并缓存下载日期
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        //缓存下载成功的日期
                        ConfigManager.Save(LoginLatestSourceKey, datetimeoffset.ToUnixTimeSeconds().ToString());
                        //更新时间
                        Global.LoginLatestSource = datetimeoffset.ToUnixTimeSeconds().ToString();
                        // The config key and the Global value change only after a download
                        // succeeds, so the next GetLoginPic points at a folder that holds this
                        // language.
                        LoginPicSource = ConvertBase64ToImageSource(File.ReadAllText(filepath));
                        return;
                    }

                    // Reached when no file was produced, including any language other than zh, ja
                    // or en, where no branch runs; the bundled picture is shown.
                    LoginPicSource = (Config.ProductType == Config.ProductChannel.tx_mascot) ? new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic_TXMascot.png", System.UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Assets/Images/Static/LoginPic.png", System.UriKind.RelativeOrAbsolute));

                }));
                //*子线程处理
                //删除过期文件夹
                ClearExpiredDirectory(res.Data.End_Time);
            }
        }
        /// <summary>
        /// Returns the path of the cached or newly written file for one language. It returns an
        /// empty string when the URL is empty or the download fails. An existing file is reused
        /// without a network call.
        /// </summary>
        private async Task<string> DownLoadPic(string url, string lan, string endtime)
        {

            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }


                //没下载过，开始下载
                string Dir = Path.Combine(FileHelper.GetLoginPicDir(), endtime);
                //创建根据时间戳的文件夹
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }


                string loginpicpath = Path.Combine(Dir, $"{lan}.txt");

                ////语言文件已存在说明已经下过了
                if (File.Exists(loginpicpath))
                {
                    return loginpicpath;
                }
                var result = await DownloadAndEncodeImageAsync(url, loginpicpath, 120);
                if (result != null && File.Exists(result))
                {
                    return loginpicpath;
                }
                return string.Empty;
            }
            catch (Exception ex) { LogUtil.LogError("Download error " + ex.ToString()); return string.Empty; }
        }

        /// <summary>
        /// Fire-and-forget form of DownLoadPic for the other languages. It uses the same folder,
        /// file name and cache check, but only logs errors and returns nothing, so the caller
        /// cannot tell whether the file exists.
        /// </summary>
        private async void DownLoadPicAsync(string url, string lan, string endtime)
        {
            //没下载过，开始下载  
            try
            {

                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                string Dir = Path.Combine(FileHelper.GetLoginPicDir(), endtime);
                //创建根据时间戳的文件夹
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }

                string loginpicpath = Path.Combine(Dir, $"{lan}.txt");

                ////语言文件已存在说明已经下过了
                if (File.Exists(loginpicpath))
                {
                    return;
                }
                var path = await DownloadAndEncodeImageAsync(url, loginpicpath, 120);
                if (path != null && File.Exists(path))
                {
                    return;
                }
            }
            catch (Exception ex) { LogUtil.LogError("Download error " + ex.ToString()); }
        }

        /// <summary>
        /// 登录页面多语言图片下载
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="timeoutSeconds"></param>
        /// <returns></returns>
        static async Task<string> DownloadAndEncodeImageAsync(string imageUrl, string filePath, int timeoutSeconds)
        {
            // Downloads the bytes synchronously with WebClient.DownloadData, writes them to
            // filePath as one base64 string and returns filePath. Any exception is logged and
            // yields an empty string, which callers reject through File.Exists.
            try
            {

                using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (var webClient = new System.Net.WebClient())
                {

                    var imageBytes = webClient.DownloadData(imageUrl);

                    var base64String = System.Convert.ToBase64String(imageBytes);
                    //保存图片
                    System.IO.File.WriteAllText(filePath, base64String);

                    return filePath;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError("下载或保存图片时出错：" + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Decodes base64 text into a frozen BitmapImage; FromBase64String throws on text that is
        /// not valid base64.
        /// </summary>
        System.Windows.Media.ImageSource ConvertBase64ToImageSource(string base64String)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image stays valid after the
                // using block disposes the MemoryStream.
                image.CacheOption = BitmapCacheOption.OnLoad; //这里一定要加上这句话
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                image.Freeze();
                return image;
            }
        }


        /// <summary>
        /// 清空文件夹
        /// </summary>
        /// <param name="starttime"></param>
        private async void ClearExpiredDirectory(string starttime)
        {
            // Deletes every entry in the login picture directory whose name, read as Unix seconds,
            // is smaller than the end time of the current set. The current folder has an equal
            // name and is kept, as are newer ones. With end time T, folders named T-86400 and T-1
            // are removed and T remains. A name that is not a number throws and ends the sweep
            // through the outer catch.
            try
            {
                //服务端时间转成时间戳
                DateTimeOffset parsedDateTimeOffset = DateTimeOffset.ParseExact(starttime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces);
                long startimestamp = parsedDateTimeOffset.ToUnixTimeSeconds();
                string[] FileOrDirs = System.IO.Directory.GetFileSystemEntries(FileHelper.GetLoginPicDir());
                foreach (string path in FileOrDirs)
                {
                    long currentdirstamp = System.Convert.ToInt64(Path.GetFileName(path));
                    if (startimestamp > currentdirstamp)
                    {
                        try
                        {
                            //删除文件夹和该文件夹下的所有文件
                            Directory.Delete(path, true);
                            LogUtil.LogError($"Current directory {path} has been deleted.");
                        }
                        catch (IOException ex)
                        {
                            LogUtil.LogError("IO Exception occurred: " + ex.Message);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            LogUtil.LogError("UnauthorizedAccessException occurred: " + ex.Message);
                        }

                    }


                }
            }
            catch (Exception ex) { LogUtil.LogError("Clear LoginPic Error:" + ex.ToString()); }
        }
        #endregion

    }
}
