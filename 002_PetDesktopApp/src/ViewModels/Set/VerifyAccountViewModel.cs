/*
 * Runs a WPF dialog that makes the user confirm an account, with a code sent to phone or email or
 * with a password, before the follow-up action that the VerifyTypeNum passed in selects. The
 * constructor reads a VerifyPageInfo, sets labels and visibilities, preselects a method from the
 * configured area and wires the commands. SendVerificationCodeByUser requests a code and runs a
 * 60-second resend countdown. NextUpdate validates the input, calls the matching verify endpoint
 * and, on success, closes this window and opens the next dialog with the returned token.
 * SelectVerifyType is the shared switch both commands read to pick endpoints and error fields, and
 * failures become property errors plus events posted through VolcDataRequestManager.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http.Login;
using PetService.Http.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FluentValidation;
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.ViewModels.Set.SetViewModel;
using Newtonsoft.Json.Linq;

namespace PetDesktopApp.ViewModels.Set;

/// <summary>
/// View model of the verification window. Validation errors are stored through the
/// SetError/ClearError members of ValidatableBindableBase, and rules come from
/// VerifyAccountViewModelValidator.
/// </summary>
public class VerifyAccountViewModel : ValidatableBindableBase, IConfigReaderProvider
{

    #region Parameters
    /// <summary>
    /// Set to true only after a verify request returns ErrorCode 0, just before the window is
    /// closed. Code that opened the dialog can use it to tell a verified close from a cancel.
    /// </summary>
    public bool IsShowing { get; private set; }
    /// <summary>
    /// Window this model belongs to. It is closed on successful verification and by Canclecmd.
    /// </summary>
    private readonly Window VerifyWnd;
    private VerifyAccountViewModelValidator validator;
    /// <summary>
    /// Exposed through GetConfig as the IConfigReader. It stays null until something assigns it.
    /// </summary>
    public PetDesktopApp.Domain.Model.Config SysConfig { get; set; }

    public IConfigReader GetConfig()
    {
        return SysConfig;
    }

    /// <summary>
    /// PasswordBox captured by OnVerifyPasswordBoxLoadedCmd. It backs OldPassword, because
    /// PasswordBox.Password is not a bindable property.
    /// </summary>
    PasswordBox oldPassword;
    /// <summary>
    /// Holds the bool returned by the privacy password dialog in the PrivacyPasswordType success
    /// path. It is only written by that path.
    /// </summary>
    public bool UpdatePrivacySwitch;


    private string _VerifyToken;
    public string VerifyToken
    {
        get => _VerifyToken;
        set
        {
            SetProperty(ref _VerifyToken, value);
        }
    }
    private Window _setwindowwnd;
    public Window SetWindowwnd
    {
        get => _setwindowwnd;
        set
        {
            SetProperty(ref _setwindowwnd, value);
        }
    }
    /// <summary>
    /// Starts true. The countdown in SendVerificationCodeByUser changes only the button title, not
    /// this flag.
    /// </summary>
    private bool _SendBtnEnabled = true;

    private string _email;
    public string Email
    {
        get => _email;
        set
        {
            SetProperty(ref _email, value);
        }
    }

    private string _phone;
    public string Phone
    {
        get => _phone;
        set
        {
            SetProperty(ref _phone, value);
        }
    }


    private VerifyTypeNum _verifytype;
    public VerifyTypeNum VerifyType
    {
        get => _verifytype;
        set
        {
            SetProperty(ref _verifytype, value);
        }
    }

    private string _VerifyInfo;
    public string VerifyInfo
    {
        get => _VerifyInfo;
        set
        {
            // Every non-digit is stripped before storing, so "12 3a4" becomes "1234". The value
            // must not be null, since Regex.Replace rejects a null input.
            value = System.Text.RegularExpressions.Regex.Replace(value, "[^\\d]", "");
            SetProperty(ref _VerifyInfo, value);
        }
    }

    private Visibility _visibility;
    /// <summary>
    /// Visible for the phone and email methods and collapsed for the password method. This lets the
    /// code field and send button be hidden when a password is typed instead.
    /// </summary>
    public Visibility NotPasswordType
    {
        get => _visibility;
        set
        {
            SetProperty(ref _visibility, value);
        }
    }

    private Visibility _IsPhoneType;
    public Visibility IsPhoneType
    {
        get => _IsPhoneType;
        set
        {
            SetProperty(ref _IsPhoneType, value);
        }
    }
    private Visibility _IsEmailType;
    public Visibility IsEmailType
    {
        get => _IsEmailType;
        set
        {
            SetProperty(ref _IsEmailType, value);
        }
    }

    /// <summary>
    /// Nullable on purpose: in the constructor only false collapses the password option, while null
    /// leaves the visibility chosen by the VerifyType switch.
    /// </summary>
    private bool? _password;
    public bool? Password
    {
        get => _password;
        set
        {
            SetProperty(ref _password, value);
        }
    }
    private Visibility _IsPasswordType;
    public Visibility IsPasswordType
    {
        get => _IsPasswordType;
        set
        {
            SetProperty(ref _IsPasswordType, value);
        }
    }
    private string _NextTitle;
    public string NextTitle
    {
        get => _NextTitle;
        set
        {
            SetProperty(ref _NextTitle, value);
        }
    }

    public bool SendBtnEnabled
    {
        get => _SendBtnEnabled;
        set
        {
            SetProperty(ref _SendBtnEnabled, value);
        }
    }
    /// <summary>
    /// Initial send button caption. During a countdown it becomes Language.Resend plus the
    /// remaining seconds, and afterwards plain Language.Resend.
    /// </summary>
    private string _sendVerificationCodeTitle = Language.Send_Verification_Code;
    public string SendVerificationCodeTitle
    {
        get => _sendVerificationCodeTitle;
        set
        {
            SetProperty(ref _sendVerificationCodeTitle, value);
        }
    }

    private string _VerifyAccountType;
    public string VerifyAccountType
    {
        get => _VerifyAccountType;
        set
        {
            SetProperty(ref _VerifyAccountType, value);
        }
    }

    /// <summary>
    /// Reads the captured PasswordBox. The getter yields null before the box has loaded, and the
    /// setter needs the box to exist.
    /// </summary>
    public string OldPassword
    {
        get { return oldPassword?.Password; }
        set { oldPassword.Password = value; }
    }


    private string _SelectVerifyType;
    /// <summary>
    /// Method selector shared with the view's combo box. Its values are "phone", "email" and
    /// "password", and NextUpdate and SendVerificationCodeByUser both branch on it.
    /// </summary>
    public string SelectVerifyType
    {
        get => _SelectVerifyType;
        set
        {
            SetProperty(ref _SelectVerifyType, value);
            // Errors are cleared on every change, so a message left from the previous method does
            // not stay on screen.
            ClearAllErrors();
            if (value == "phone")
            {
                // UserInfo is replaced only when the stored number is non-empty. Otherwise
                // whatever the user typed is kept.
                if (!string.IsNullOrEmpty(Phone))
                {
                    UserInfo = Phone;
                }
                VerifyAccountType = Language.OriginalPhoneNumber;
                VerifyCodeType = Language.Verification_Code;
                NotPasswordType = Visibility.Visible;
            }
            else if (value == "email")
            {
                if (!string.IsNullOrEmpty(Email))
                {
                    UserInfo = Email;
                }
                VerifyAccountType = Language.OriginalEmailAddress;
                VerifyCodeType = Language.Verification_Code;
                NotPasswordType = Visibility.Visible;
            }
            else if (value == "password" && VerifyType == VerifyTypeNum.PasswordType)
            {
                VerifyCodeType = Language.PleaseEnterYourOriginalPassword;
                NotPasswordType = Visibility.Collapsed;
            }
            else if (value == "password" && VerifyType == VerifyTypeNum.AccountDeletionType)
            {
                VerifyCodeType = Language.PleaseEnterYourOriginalPassword;
                NotPasswordType = Visibility.Collapsed;
            }
            else if (value == "password" && VerifyType == VerifyTypeNum.PrivacyPasswordType)
            {
                VerifyCodeType = Language.PleaseEnterYourLoginPassword;
                NotPasswordType = Visibility.Collapsed;
            }
        }
    }

    private string _VerifyCodeType;
    public string VerifyCodeType
    {
        get => _VerifyCodeType;
        set
        {
            SetProperty(ref _VerifyCodeType, value);
        }
    }

    private string _UserInfo;
    public string UserInfo
    {
        get => _UserInfo;
        set
        {
            SetProperty(ref _UserInfo, value);
        }
    }


    private bool _VerifyAccountTextboxEnabled;
    public bool VerifyAccountTextboxEnabled
    {
        get => _VerifyAccountTextboxEnabled;
        set
        {
            SetProperty(ref _VerifyAccountTextboxEnabled, value);
        }
    }

    private SolidColorBrush _VerifyAccountTextboxColor;
    public SolidColorBrush VerifyAccountTextboxColor
    {
        get => _VerifyAccountTextboxColor;
        set
        {
            SetProperty(ref _VerifyAccountTextboxColor, value);
        }
    }



    private Visibility _ForgrtNotVisible;
    public Visibility ForgrtNotVisible
    {
        get => _ForgrtNotVisible;
        set
        {
            SetProperty(ref _ForgrtNotVisible, value);
        }
    }
    private string _passwordcomboxitemcontent;
    public string PassWordComboxItemContent
    {
        get => _passwordcomboxitemcontent;
        set
        {
            SetProperty(ref _passwordcomboxitemcontent, value);
        }
    }

    private int _firsttitlecolumnspan;
    public int FirstTitleColumnSpan
    {
        get => _firsttitlecolumnspan;
        set
        {
            SetProperty(ref _firsttitlecolumnspan, value);
        }
    }

    private Visibility _nexttitlevis;
    public Visibility NextTitleVis
    {
        get => _nexttitlevis;
        set
        {
            SetProperty(ref _nexttitlevis, value);
        }
    }

    private string _realemail;
    public string RealEmail
    {
        get => _realemail;
        set
        {
            SetProperty(ref _realemail, value);
        }
    }
    private string _realphone;
    public string RealPhone
    {
        get => _realphone;
        set
        {
            SetProperty(ref _realphone, value);
        }
    }


    #endregion

    #region Command
    public ICommand NextUpdateCmd { get; set; }
    public ICommand SendVerificationCodeByUserCmd { get; set; }
    public ICommand CancleCmd { get; set; }
    public ICommand OnVerifyPasswordBoxLoadedCmd { get; set; }
    public ICommand VerifyAccountOnCloseCmd { get; set; }


    #endregion

    #region Construction
    /// <summary>
    /// Builds the view model from the VerifyPageInfo the caller passes in. The caller also supplies
    /// the window this model will close.
    /// </summary>
    public VerifyAccountViewModel(VerifyPageInfo info, Window wnd)
    {
        // VerifyType, Phone and Email are assigned before SelectVerifyType, because its setter
        // reads VerifyType and copies Phone or Email into UserInfo.
        VerifyType = info.VerifyTypeInfo;
        VerifyToken = info.VerifyToken;
        Email = info.EmailInfo;
        Phone = info.PhoneInfo;
        Password = info.PasswordInfo;

        RealEmail = info.RealEmail;
        RealPhone = info.RealPhone;
        // Area "cn" preselects phone, and any other area preselects email. The explicit UserInfo
        // assignment below also runs when the value is null, which the setter alone would skip.
        if (PetDesktopApp.Helper.Config.AREA == "cn")
        {
            SelectVerifyType = "phone";
            VerifyAccountType = Language.OriginalPhoneNumber;
            UserInfo = Phone;
        }
        else
        {
            SelectVerifyType = "email";
            VerifyAccountType = Language.OriginalEmailAddress;
            UserInfo = Email;
        }

        // Only Collapsed is ever assigned here. Otherwise the field keeps its default value of 0,
        // which is Visibility.Visible, so an option is shown unless its contact is null.
        // ForgetPassword always shows both, since the user types the account.
        if (Phone == null && VerifyType != VerifyTypeNum.ForgetPassword)
        {
            IsPhoneType = Visibility.Collapsed;
        }
        if (Email == null && VerifyType != VerifyTypeNum.ForgetPassword)
        {
            IsEmailType = Visibility.Collapsed;
        }
        // Per-purpose layout. Only ForgetPassword makes the account textbox editable and hides the
        // ForgrtNotVisible part. AccountDeletionType hides the next-step title and widens the
        // first title to two columns, and it never sets NextTitle.
        switch (VerifyType)
        {
            case VerifyTypeNum.PhoneType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                // Read-only account box brush, which differs from the "#FFFFFF" brush used when
                // the box is editable for ForgetPassword.
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.ModifyTheMobilePhoneNumber;
                PassWordComboxItemContent = Language.AuthenticatedByLoginPassword;
                IsPasswordType = Visibility.Collapsed;
                break;
            case VerifyTypeNum.EmailType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.ModifyTheEmail;
                PassWordComboxItemContent = Language.AuthenticatedByLoginPassword;
                IsPasswordType = Visibility.Collapsed;
                break;
            case VerifyTypeNum.PasswordType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.ChangeYourPassword;
                PassWordComboxItemContent = Language.AuthenticatedWithTheOriginalPassword;
                IsPasswordType = Visibility.Visible;
                break;
            case VerifyTypeNum.ForgetPassword:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                // This overrides the phone or email label chosen by the area check above, because
                // the user types either kind of account here.
                VerifyAccountType = Language.OriginalAccount;
                ForgrtNotVisible = Visibility.Collapsed;
                VerifyAccountTextboxEnabled = true;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF");
                NextTitle = Language.ChangeYourPassword;
                PassWordComboxItemContent = Language.AuthenticatedWithTheOriginalPassword;
                IsPasswordType = Visibility.Collapsed;
                break;
            case VerifyTypeNum.PrivacyPasswordType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.PrivacyModeTitle;
                PassWordComboxItemContent = Language.AuthenticatedByLoginPassword;
                IsPasswordType = Visibility.Visible;
                break;
            case VerifyTypeNum.AccountDeletionType:
                NextTitleVis = Visibility.Collapsed;
                FirstTitleColumnSpan = 2;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                PassWordComboxItemContent = Language.AuthenticatedWithTheOriginalPassword;
                IsPasswordType = Visibility.Visible;
                break;
            case VerifyTypeNum.WXType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.BindWeChat;
                PassWordComboxItemContent = Language.AuthenticatedByLoginPassword;
                IsPasswordType = Visibility.Collapsed;
                break;
            case VerifyTypeNum.QQType:
                NextTitleVis = Visibility.Visible;
                FirstTitleColumnSpan = 1;
                ForgrtNotVisible = Visibility.Visible;
                VerifyAccountTextboxEnabled = false;
                VerifyAccountTextboxColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#8A8A98");
                NextTitle = Language.BindQQ;
                PassWordComboxItemContent = Language.AuthenticatedByLoginPassword;
                IsPasswordType = Visibility.Collapsed;
                break;
        }
        // Applied after the switch, so Password == false hides the password option even for the
        // purposes that set it Visible. Null keeps the switch's choice.
        if (VerifyType != VerifyTypeNum.ForgetPassword)
        {
            if (Password == false)
            {
                IsPasswordType = Visibility.Collapsed;
            }
        }
        LogUtil.LogInfo("verify page begin:" + VerifyType.ToString(), true);
        VerifyWnd = wnd;
        validator = new VerifyAccountViewModelValidator();
        NextUpdateCmd = new DelegateCommand(NextUpdate);
        SendVerificationCodeByUserCmd = new AsyncDelegateCommand(SendVerificationCodeByUser);
        CancleCmd = new DelegateCommand(Canclecmd);

        VerifyAccountOnCloseCmd = new DelegateCommand(VerifyAccountOnClose);

        // The view calls this command when its PasswordBox loads, which is what makes OldPassword
        // readable later.
        this.OnVerifyPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>(psb =>
        {
            this.oldPassword = psb;
        });

        // Subscribes Canclecmd on the UI thread, so publishing CloseUpdateOrVerifyAccountWindow
        // elsewhere closes this window too. VerifyAccountOnClose removes this subscription.
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(Canclecmd, ThreadOption.UIThread);
    }

    /// <summary>
    /// Bound to the window's close. It logs the cancel and unsubscribes Canclecmd, so a later
    /// publish does not call Close on this closed window.
    /// </summary>
    private void VerifyAccountOnClose()
    {
        LogUtil.LogInfo("verify page cancel:" + VerifyType.ToString() + ",verify_method:" + SelectVerifyType, true);
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(Canclecmd);
    }
    #endregion
    /// <summary>
    /// Revalidates a single property. It clears that property's old error, runs the validator
    /// limited to that property, and sets one error per failure. It returns true when the property
    /// passes.
    /// </summary>
    private bool ValidateProperty(string propertyName)
    {
        ClearError(propertyName);

        var validationResult = validator.Validate(this, options =>
        {
            options.IncludeProperties(propertyName);
        });

        // 当校验失败的时候，返回校验失败消息
        if (!validationResult.IsValid)
        {
            foreach (var err in validationResult.Errors)
            {
                SetError(err.PropertyName, err.ErrorMessage);
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Handler of the Next button. It validates only the field the chosen method uses, OldPassword
    /// for "password" and VerifyInfo otherwise, sends the matching verify request, and then
    /// branches on VerifyType to open the follow-up dialog.
    /// </summary>
    private async void NextUpdate()
    {
        LogUtil.LogInfo("Verify Page Next,verify_type:" + VerifyType.ToString() + ",verify_method:" + SelectVerifyType, true);
        ClearAllErrors();
        FluentValidation.Results.ValidationResult validationResult = null;
        if (this.SelectVerifyType == "password")
        {
            validationResult = validator.Validate(this, options =>
            {
                options.IncludeProperties("OldPassword");
            });
        }
        else
        {
            validationResult = validator.Validate(this, options =>
            {
                options.IncludeProperties("VerifyInfo");
            });
        }

        // 当校验失败的时候，返回校验失败消息
        if (!validationResult.IsValid)
        {
            // Each validation failure is posted as a VERIFY_PAGE "next error" event and also set
            // on its property, so several rules can report at once.
            foreach (var err in validationResult.Errors)
            {

                var data = new JObject
                {
                    ["state"] = "next error",
                    ["verify_type"] = this.VerifyType.ToString(),
                    ["verify_method"] = this.SelectVerifyType,
                    ["verify_info"] = this.UserInfo,
                    ["error"] = err.ErrorMessage


                };
                VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, data);
                SetError(err.PropertyName, err.ErrorMessage);
            }
        }
        else
        {
            PetService.Http.HttpBaseResponse<VerifyCodeResponse> rep = null;
            // Outside ForgetPassword the user is logged in, so only the code or password is sent.
            // The old password is sent as an MD5 hash computed by MD5Helper, not as plain text.
            if (SelectVerifyType == "phone" && VerifyType != VerifyTypeNum.ForgetPassword)
            {
                rep = await VerifyCodeRequest.VerifyPhoneCodeByUser(VerifyInfo);
            }
            else if (SelectVerifyType == "email" && VerifyType != VerifyTypeNum.ForgetPassword)
            {
                rep = await VerifyCodeRequest.VerifyEmailCodeByUser(VerifyInfo);
            }
            else if (SelectVerifyType == "password")
            {
                rep = await VerifyCodeRequest.VerifyPasswordByUser(MD5Helper.CalculateStringMd5(OldPassword));
            }
            // The ForgetPassword requests also pass UserInfo, the typed account, because no
            // logged-in user identifies it. These branches and the ones above need opposite
            // ForgetPassword checks, except "password", so they never both assign rep.
            if (SelectVerifyType == "phone" && VerifyType == VerifyTypeNum.ForgetPassword)
            {
                rep = await VerifyCodeRequest.VerifyPhoneCode(UserInfo, VerifyInfo);
            }
            else if (SelectVerifyType == "email" && VerifyType == VerifyTypeNum.ForgetPassword)
            {
                rep = await VerifyCodeRequest.VerifyEmailCode(UserInfo, VerifyInfo);
            }
            if (rep.ErrorCode == 0)
            {
                LogUtil.LogInfo("Verify Page Next Succeed,verify_type:" + VerifyType.ToString() + ",verify_method:" + SelectVerifyType, true);
                // IsShowing is set and this window is closed before the next dialog opens, so the
                // modal follow-up is not stacked on top of it.
                IsShowing = true;
                VerifyWnd.Close();
                if (VerifyType == VerifyTypeNum.PasswordType)
                {
                    // The server's VerifyToken is forwarded to every follow-up page. The password
                    // change page gets no phone or email.
                    ModalDialogManager.ShowDialog(DialogType.UpdatePasswordPage, new VerifyPageInfo
                    {
                        VerifyTypeInfo = VerifyType,
                        VerifyToken = rep.Data.VerifyToken,
                        PhoneInfo = null,
                        EmailInfo = null,
                        SetWindow = SetWindowwnd
                    });
                }
                else if (VerifyType == VerifyTypeNum.PhoneType || VerifyType == VerifyTypeNum.EmailType)
                {
                    ModalDialogManager.ShowDialog(DialogType.UpdateAccountPage, new VerifyPageInfo
                    {
                        VerifyTypeInfo = VerifyType,
                        VerifyToken = rep.Data.VerifyToken,
                        PhoneInfo = Phone,
                        RealPhone = RealPhone,
                        EmailInfo = Email,
                        RealEmail = RealEmail,
                        SetWindow = SetWindowwnd
                    });
                }
                else if (VerifyType == VerifyTypeNum.ForgetPassword && SelectVerifyType == "phone")
                {
                    // The verified typed account is stored back into Phone or Email and passed on,
                    // and the other contact is passed as an empty string.
                    Phone = UserInfo;
                    ModalDialogManager.ShowDialog(DialogType.UpdatePasswordPage, new VerifyPageInfo
                    {
                        VerifyTypeInfo = VerifyType,
                        VerifyToken = rep.Data.VerifyToken,
                        PhoneInfo = Phone,
                        EmailInfo = "",
                        SetWindow = SetWindowwnd
                    });
                }
                else if (VerifyType == VerifyTypeNum.ForgetPassword && SelectVerifyType == "email")
                {
                    Email = UserInfo;
                    ModalDialogManager.ShowDialog(DialogType.UpdatePasswordPage, new VerifyPageInfo
                    {
                        VerifyTypeInfo = VerifyType,
                        VerifyToken = rep.Data.VerifyToken,
                        PhoneInfo = "",
                        EmailInfo = Email,
                        SetWindow = SetWindowwnd
                    });
                }
                else if (VerifyType == VerifyTypeNum.PrivacyPasswordType)
                {
                    // The dialog result is cast to bool, so this line expects ShowDialog to return
                    // a bool for this dialog type.
                    UpdatePrivacySwitch = (bool)ModalDialogManager.ShowDialog(DialogType.UpdatePasswordPageDialog, new VerifyPageInfo
                    {
                        VerifyTypeInfo = VerifyType,
                        VerifyToken = rep.Data.VerifyToken,
                        PhoneInfo = Phone,
                        EmailInfo = Email,
                        SetWindow = SetWindowwnd
                    });
                }
                else if (VerifyType == VerifyTypeNum.AccountDeletionType)
                {

                    // Deletion is confirmed a second time. Only OK runs AccountDeletionAsync and
                    // then publishes DeletionEvent to subscribers elsewhere in the app.
                    if (DialogMessageBox.Show(Language.AfterCancellationTheDataCannotBeRecoveredIncludingButNotLimitedToChatHistoryComicCoinsCharactersSkinsAndPropsInTheAccount, "", MessageBoxButton.OKCancel, 350, true, Language.Deletion, Language.cancel) == MessageBoxResult.OK)
                    {
                        await Logout.AccountDeletionAsync();
                        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<DeletionEvent>().Publish();
                    }

                }
                else if (VerifyType == VerifyTypeNum.WXType)
                {
                    // WX and QQ open the third-party login dialog in verify mode, passing the
                    // settings window along with IsSet false.
                    ModalDialogManager.ShowDialog(DialogType.TripartiteLogin, new Login.TripartitleLogininfo() { type = Login.TripartitleLoginType.VerifyWX, wnd = SetWindowwnd, IsSet = false });
                }
                else if (VerifyType == VerifyTypeNum.QQType)
                {
                    ModalDialogManager.ShowDialog(DialogType.TripartiteLogin, new Login.TripartitleLogininfo() { type = Login.TripartitleLoginType.VerifyQQ, wnd = SetWindowwnd, IsSet = false });
                }

            }
            else
            {
                // The server message goes on OldPassword for the password method and on VerifyInfo
                // otherwise, so it shows next to the field the user filled.
                if (rep.ErrorCode != 0 && SelectVerifyType == "password")
                {
                    SetError("OldPassword", rep.ErrorMessage);

                }
                else
                {
                    SetError("VerifyInfo", rep.ErrorMessage);
                }
                // A VERIFY_PAGE "next failure" event is posted with the server's error code and
                // message, for example "error_code:1001,errormsg:..." when ErrorCode is 1001.
                var data = new JObject
                {
                    ["state"] = "next failure",
                    ["verify_type"] = this.VerifyType.ToString(),
                    ["verify_method"] = this.SelectVerifyType,
                    ["verify_info"] = this.UserInfo,
                    ["error_msg"] = $"error_code:{rep.ErrorCode},errormsg:{rep.ErrorMessage}"
                };
                VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, data);
            }
        }
    }
    /// <summary>
    /// Handler of the send-code button. For ForgetPassword it first works out from the typed
    /// account whether to send by phone or email. Other purposes send to the logged-in account's
    /// own phone or email.
    /// </summary>
    private async Task SendVerificationCodeByUser()
    {
        // SEND_VCODE is posted on every press, before any checks, so failures below are counted
        // against it.
        VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE);
        ClearAllErrors();
        PetService.Http.HttpBaseResponse<VerificationCodeRequest.Response> rep = null;
        if (VerifyType == VerifyTypeNum.ForgetPassword)
        {
            FluentValidation.Results.ValidationResult validationResult = null;
            // The phone pattern is tried first. It needs exactly 11 digits: a three-digit prefix
            // from the listed ranges, then 8 digits. For example "13812345678" matches as "138"
            // and "12345678". Anything containing an "@" and dotted domain parts falls to the
            // email pattern.
            if (UserInfo != null && Regex.IsMatch(UserInfo, @"^(13[0-9]|14[01456879]|15[0-35-9]|16[2567]|17[0-8]|18[0-9]|19[0-35-9])\d{8}$"))
            {
                // Assigning runs the SelectVerifyType setter. It clears errors, relabels the
                // fields and, when Phone or Email is non-empty, copies that value into UserInfo
                // before the validation below.
                SelectVerifyType = "phone";
            }
            else if (UserInfo != null && Regex.IsMatch(UserInfo, @"^[\w.-]+@[\w-]+(\.[\w-]+)+$"))
            {
                SelectVerifyType = "email";
            }
            else
            {
                // Input that fits neither pattern posts SEND_VCODE_FAILURE, sets a phone-or-email
                // error on UserInfo and returns without sending.
                VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = "用户信息不合规：error_info:" + UserInfo });
                SetError("UserInfo", Language.validPhoneNumberOrEmail);
                return;
            }
            // The validator's UserInfo rules still run after the regex check, and any of their
            // failures stop the send.
            validationResult = validator.Validate(this, options =>
            {
                options.IncludeProperties("UserInfo");
            });
            // 当校验失败的时候，返回校验失败消息
            if (!validationResult.IsValid)
            {
                foreach (var err in validationResult.Errors)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = $"用户信息不合规：error_info:{UserInfo},error_msg:{err.ErrorMessage}" });
                    SetError(err.PropertyName, err.ErrorMessage);
                }
                return;
            }
            else
            {
                if (SelectVerifyType == "phone")
                {
                    rep = await VerificationCodeRequest.SendAsync(UserInfo);
                }
                else if (SelectVerifyType == "email")
                {
                    rep = await VerificationCodeRequest.SendAsyncEmail(UserInfo);
                }
            }
        }
        else
        {
            // Logged-in purposes send no address, only the chosen channel.
            if (SelectVerifyType == "phone")
            {
                rep = await VerificationCodeRequest.SendAsyncPhoneByuser();
            }
            else if (SelectVerifyType == "email")
            {
                rep = await VerificationCodeRequest.SendAsyncEmailByuser();
            }
        }
        // A server error is posted and shown on UserInfo, and the countdown is skipped, so the
        // caption stays unchanged.
        if (rep.ErrorCode != 0)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE, new JObject { ["error_msg"] = $"用户信息不合规：error_info:{UserInfo},error_code:{rep.ErrorCode}.error_msg:{rep.ErrorMessage}" });
            SetError("UserInfo", rep.ErrorMessage);
            return;
        }
        else
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_SUCCEED, new JObject { ["info"] = "用户信息规：info:" + UserInfo });
            // Counts 60 down to 1 a second apart, showing for example Resend(60S) and then
            // Resend(59S). The awaits keep the UI thread free, and the caption returns to plain
            // Resend after about a minute.
            for (int i = 60; i > 0; i--)
            {
                SendVerificationCodeTitle = Language.Resend + $"({i}S)";
                await Task.Delay(1000);
            }
            SendVerificationCodeTitle = Language.Resend;
        }
    }
    /// <summary>
    /// Closes the window and logs the cancel. It is bound to the Cancel button and subscribed to
    /// CloseUpdateOrVerifyAccountWindow.
    /// </summary>
    private void Canclecmd()
    {
        VerifyWnd.Close();
        LogUtil.LogInfo("verify page cancel:" + VerifyType.ToString() + ",verify_method:" + SelectVerifyType, true);
    }
}
