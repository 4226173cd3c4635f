/*
 * Backs the window where a user changes the username or sets or changes the bound phone number or
 * email, and defines FluentValidation rules for the password view model. The constructor reads the
 * page info, picks titles and grid placement from the type and whether a phone or email is already
 * bound, wires four commands and subscribes to a close-window event that UpdateAccountOnClose
 * removes again. For phone and email, NewUpdateInfo is validated only in
 * UpdateSendVerificationCode, which requests a code and runs a 60 second countdown, while
 * UpdateSubmit checks just the typed code before sending the change with VerifyToken. Each failure
 * is shown as a property error and posted as an analytics event. Success closes the window,
 * publishes UpdateUserInfo and opens a success dialog over SetWindowwnd.
 */
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Model;
using Config = PetDesktopApp.Domain.Model.Config;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using PetService.Http.Login;
using PetService.Http.Setting;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PetDesktopApp.ViewModels.Set;

/// <summary>
/// Errors are stored through SetError and ClearAllErrors from the base class, keyed by property
/// name strings, so the literals "NewUpdateInfo" and "NewUpdateCode" used below have to match these
/// property names for the view to show them.
/// </summary>
public class UpdateAccountViewModel : ValidatableBindableBase , IConfigReaderProvider
{
    /// <summary>
    /// Set once in the constructor and closed on cancel, on the close event, on success, and before
    /// the rebind prompt for an occupied phone number.
    /// </summary>
    private readonly Window UpdateWnd;//待关闭的修改窗体
    /// <summary>
    /// Built once in the constructor; every call restricts it with IncludeProperties to one
    /// property, so rules on other properties never run here.
    /// </summary>
    private UpdateAccountViewModelValidator validator;//修改窗体的规则
    public Config SysConfig { get; set; }

    /// <summary>
    /// Hands back whatever SysConfig holds, including null when nothing has assigned it.
    /// </summary>
    public IConfigReader GetConfig()
    {
        return this.SysConfig;
    }//返回默认配置类
    private SetViewModel.VerifyTypeNum _verifytype;
    /// <summary>
    /// Drives every branch in this class: the layout chosen in the constructor, which property is
    /// validated, and which request is sent.
    /// </summary>
    public SetViewModel.VerifyTypeNum VerifyType
    {
        get
        {
            return _verifytype;
        }
        set
        {
            SetProperty(ref _verifytype, value, nameof(VerifyType));
        }
    }//v2版本的修改方式
    private string _VerifyToken;
    /// <summary>
    /// Passed with the code to the phone and email update calls; a non-empty token also makes the
    /// success text say the value was modified rather than set up.
    /// </summary>
    public string VerifyToken
    {
        get
        {
            return _VerifyToken;
        }
        set
        {
            SetProperty(ref _VerifyToken, value, nameof(VerifyToken));
        }
    }//v2版本的修改凭证
    private Window _setwindowwnd;
    /// <summary>
    /// Used only as the window of the success dialog; the constructor does not set it, so it keeps
    /// whatever the caller assigns.
    /// </summary>
    public Window SetWindowwnd
    {
        get
        {
            return _setwindowwnd;
        }
        set
        {
            SetProperty(ref _setwindowwnd, value, nameof(SetWindowwnd));
        }
    }//修改成功后返回设置页面
    private string _NewUpdateInfo = "";
    /// <summary>
    /// Holds the new username, phone number or email; it is checked before a code is sent, and
    /// compared with RealPhone or RealEmail in UpdateSubmit to reject an unchanged value.
    /// </summary>
    public string NewUpdateInfo
    {
        get
        {
            return _NewUpdateInfo;
        }
        set
        {
            SetProperty(ref _NewUpdateInfo, value, nameof(NewUpdateInfo));
        }
    }//用户名和手机号的修改信息
    private Visibility _visibility;
    /// <summary>
    /// The constructor hides it only for the username type and shows it for the phone and email
    /// types.
    /// </summary>
    public Visibility UsernameUpdateVisible
    {
        get
        {
            return _visibility;
        }
        set { SetProperty(ref _visibility, value, nameof(UsernameUpdateVisible)); }
    }//v2版本时为插件提示窗口，隐藏修改信息输入框，且窗口大小改变，不进行数据校验/v1时隐藏手机号修改窗口
    private string _sendVerificationCodeTitle = Language.Send_Verification_Code;
    /// <summary>
    /// Overwritten once per second by the countdown in UpdateSendVerificationCode and reset to the
    /// plain resend text at the end.
    /// </summary>
    public string SendVerificationCodeTitle
    {
        get
        {
            return _sendVerificationCodeTitle;
        }
        set { SetProperty(ref _sendVerificationCodeTitle, value, nameof(SendVerificationCodeTitle)); }
    }//发送验证码按钮状态
    private string _NewUpdateCode;
    public string NewUpdateCode
    {
        get
        {
            return _NewUpdateCode;
        }
        set
        {
            // Every non-digit is dropped before storing, so pasting "12 34-56" stores "123456";
            // SetProperty then compares and raises on the stripped value.
            value = Regex.Replace(value, @"[^\d]", "");//正则,只能输入数字
            SetProperty(ref _NewUpdateCode, value, nameof(NewUpdateCode));
        }
    }//收到的验证码输入框信息
    private string _UpdateTitle;
    public string UpdateTitle
    {
        get
        {
            return _UpdateTitle;
        }
        set
        {
            SetProperty(ref _UpdateTitle, value, nameof(UpdateTitle));
        }
    }//输入窗口标题随类型更改
    private bool _SendBtnEnable = true;
    public bool SendBtnEnable
    {
        get
        {
            return _SendBtnEnable;
        }
        set
        {
            SetProperty(ref _SendBtnEnable, value, "SendBtnEnable");
        }
    }//发送验证码按钮是否可用;
    private string _UpdateTypeTitle;
    public string UpdateTypeTitle
    {
        get
        {
            return _UpdateTypeTitle;
        }
        set
        {
            SetProperty(ref _UpdateTypeTitle, value, nameof(UpdateTypeTitle));
        }
    }//输入修改信息输入框标题
    private Visibility _LastTitle;
    /// <summary>
    /// Visible only when an existing phone or email is being changed, hidden for the username and
    /// for a first-time setup.
    /// </summary>
    public Visibility LastTitle
    {
        get
        {
            return _LastTitle;
        }
        set
        {
            SetProperty(ref _LastTitle, value, nameof(LastTitle));
        }
    }//第一次绑定时隐藏原邮箱输入框
    private int _UpdateColumnSpan;
    /// <summary>
    /// Paired with UpdateColumn: changing an existing phone or email uses column 1 with span 1
    /// beside the old value, while the username and a first-time setup use column 0 with span 2.
    /// </summary>
    public int UpdateColumnSpan
    {
        get
        {
            return _UpdateColumnSpan;
        }
        set
        {
            SetProperty(ref _UpdateColumnSpan, value, nameof(UpdateColumnSpan));
        }
    }//第一次绑定时，修改手机邮箱占两列,删除时一列
    private int _UpdateColumn;
    public int UpdateColumn
    {
        get
        {
            return _UpdateColumn;
        }
        set
        {
            SetProperty(ref _UpdateColumn, value, nameof(UpdateColumn));
        }
    }//第一次绑定时，修改手机邮箱占1,2列中的第一列
    private string _realemail;
    /// <summary>
    /// The email currently bound to the account; empty means this window sets an email instead of
    /// changing one.
    /// </summary>
    public string RealEmail
    {
        get
        {
            return _realemail;
        }
        set
        {
            SetProperty(ref _realemail, value, nameof(RealEmail));
        }
    }
    private string _realphone;
    /// <summary>
    /// The phone number currently bound to the account; empty means this window sets a phone number
    /// instead of changing one.
    /// </summary>
    public string RealPhone
    {
        get
        {
            return _realphone;
        }
        set
        {
            SetProperty(ref _realphone, value, nameof(RealPhone));
        }
    }
    public ICommand UpdateSubmitCmd { get; set; }//修改提交
    public ICommand UpdateSendVerificationCodeCmd { get; set; }//发送修改验证码
    public ICommand UpdateCancelCmd { get; set; }//关闭窗口
    /// <summary>
    /// Only removes the event subscription; it does not close the window itself.
    /// </summary>
    public ICommand UpdateAccountOnCloseCmd { get; set; }//关闭窗口再次触发

    /// <summary>
    /// 修改的时候传入是哪种类型，v1或v2版本下的哪种修改方式
    /// </summary>
    /// <param name="info"></param>
    /// <param name="wnd">需要关闭的窗体;</param>
    public UpdateAccountViewModel(SetViewModel.VerifyPageInfo info, Window wnd)
    {
            // The values are copied first because the branches below read them back through the
            // properties.
            VerifyType = info.VerifyTypeInfo;
            VerifyToken = info.VerifyToken;
            RealPhone = info.RealPhone;
            RealEmail = info.RealEmail;
            // Example: PhoneType with an empty RealPhone skips the second branch and takes the
            // third, giving the SetPhone title, column 0 with span 2 and a hidden old-value row. A
            // type matching no branch leaves every layout property at its default.
            if (VerifyType == SetViewModel.VerifyTypeNum.UserNameType)
            {
                LastTitle = Visibility.Hidden;
                UpdateColumnSpan = 2;
                UpdateColumn = 0;
                UpdateTitle = Language.ModifyTheUsername;
                UsernameUpdateVisible = Visibility.Hidden;
                UpdateTypeTitle = Language.PleaseEnterANewUsername;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PhoneType && !string.IsNullOrEmpty(RealPhone))
            {
                LastTitle = Visibility.Visible;
                UpdateColumn = 1;
                UpdateColumnSpan = 1;
                UpdateTitle = Language.ModifyTheMobilePhoneNumber;
                UsernameUpdateVisible = Visibility.Visible;
                UpdateTypeTitle = Language.PleaseEnterANewMobilePhoneNumber;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PhoneType && string.IsNullOrEmpty(RealPhone))
            {
                LastTitle = Visibility.Hidden;
                UpdateColumn = 0;
                UpdateColumnSpan = 2;
                UpdateTitle = Language.SetPhone;
                UsernameUpdateVisible = Visibility.Visible;
                UpdateTypeTitle = Language.PleaseEnterYourMobilePhoneNumber;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.EmailType && !string.IsNullOrEmpty(RealEmail))
            {
                LastTitle = Visibility.Visible;
                UpdateColumn = 1;
                UpdateColumnSpan = 1;
                UpdateTitle = Language.ModifyTheEmail;
                UsernameUpdateVisible = Visibility.Visible;
                UpdateTypeTitle = Language.PleaseEnterANewEmailAddress;
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.EmailType && string.IsNullOrEmpty(RealEmail))
            {
                LastTitle = Visibility.Hidden;
                UpdateColumn = 0;
                UpdateColumnSpan = 2;
                UpdateTitle = Language.SetUpAMailbox;
                UsernameUpdateVisible = Visibility.Visible;
                UpdateTypeTitle = Language.Your_Mail_Address;
            }
            LogUtil.LogInfo("update page begin:" + VerifyType.ToString(), true);
            UpdateWnd = wnd;
            validator = new UpdateAccountViewModelValidator();//加载规则
            UpdateSubmitCmd = new DelegateCommand(UpdateSubmit);//提交修改
            UpdateSendVerificationCodeCmd = new AsyncDelegateCommand(UpdateSendVerificationCode);//发送修改界面的验证码
            UpdateCancelCmd = new DelegateCommand(UpdateCancelcmd);//退出修改界面，发送退出修改事件
            UpdateAccountOnCloseCmd = new DelegateCommand(UpdateAccountOnClose);//退出修改界面的另一个方式
            // ThreadOption.UIThread makes Prism dispatch the handler to the UI thread, so
            // Window.Close in UpdateCancelcmd runs on the thread owning the window even when the
            // event is published elsewhere.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Subscribe(UpdateCancelcmd, ThreadOption.UIThread);//监听关闭修改页面的事件
        }
        private void UpdateAccountOnClose()
        {
            LogUtil.LogInfo("update page cancel:" + VerifyType.ToString(), true);
            // The same delegate is removed; without this a later CloseUpdateOrVerifyAccountWindow
            // publish would still reach this view model and call Close on its window.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CloseUpdateOrVerifyAccountWindow>().Unsubscribe(UpdateCancelcmd);//取消关闭修改页面的事件
        }
        /// <summary>
        /// 修改信息提交
        /// </summary>
        private async void UpdateSubmit()
        {
            // Runs as an async void command handler: validate, reject an unchanged value, call the
            // endpoint for the type, then handle the result; every failure path returns and leaves
            // the window open, except the occupied-phone path.
            LogUtil.LogInfo("update page update:" + VerifyType, true);
            // Earlier errors are cleared so only those from this attempt are shown.
            ClearAllErrors();//清空错误
            ValidationResult validationResult = null;//校验结果
            #region 数据校验
            // The username is validated here because no code is sent for it; phone and email
            // validate only the typed code, their new value having been checked when the code was
            // requested.
            if (VerifyType == SetViewModel.VerifyTypeNum.UserNameType)
            {
                validationResult = validator.Validate(this, options => options.IncludeProperties(d => d.NewUpdateInfo));
                if (!validationResult.IsValid)
                {
                    foreach (var p in validationResult.Errors)
                    {
                        // Each failing rule posts its own event and sets its own error, so two
                        // failing rules give two events and two messages.
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject() {
                            ["state"] = "update errror",
                            ["update_type"] = VerifyType.ToString(),
                            ["update_info"] = NewUpdateInfo,
                            ["update_error"] = p.ErrorMessage
                        });
                        SetError(p.PropertyName, p.ErrorMessage);
                    }
                    return;
                }
            }
            else
            {
                validationResult = validator.Validate(this, options => options.IncludeProperties(d => d.NewUpdateCode));
                if (!validationResult.IsValid)
                {
                    foreach (var p in validationResult.Errors)
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject() {
                            ["state"] = "update errror",
                            ["update_type"] = VerifyType.ToString(),
                            ["update_info"] = NewUpdateCode,
                            ["update_error"] = p.ErrorMessage
                        });
                        SetError(p.PropertyName, p.ErrorMessage);
                    }
                    return;
                }
            }
            #endregion
            #region 修改和本账号中相同的信息报错
            // An unchanged value is rejected locally before any request; for example RealPhone and
            // NewUpdateInfo both holding the same number set the error on NewUpdateInfo and
            // return.
            if(VerifyType == SetViewModel.VerifyTypeNum.PhoneType&&RealPhone== NewUpdateInfo)
            {
                SetError("NewUpdateInfo", Language.ChangeTheBoundMobilePhoneNumberToTheCurrentMobilePhoneNumber);
                return;
            }
            if (VerifyType == SetViewModel.VerifyTypeNum.EmailType && RealEmail == NewUpdateInfo)
            {
                SetError("NewUpdateInfo", Language.ChangeTheBoundEmailAddressToTheCurrentEmailAddress);
                return;
            }
            #endregion
            // Username changes send only the new name, while phone and email also send VerifyToken
            // and the typed code.
            HttpBaseResponse<UpdateAccountRequest.UpdateResponse> res = null;//报错信息或者修改成功返回数据
            if (VerifyType == SetViewModel.VerifyTypeNum.UserNameType)//修改用户名
            {
                res = await UpdateAccountRequest.UpdateUsernameInterface(NewUpdateInfo);
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.PhoneType)//修改手机号需要传入修改凭证
            {
                res = await UpdateAccountRequest.UpdatePhoneInterface(NewUpdateInfo, VerifyToken, NewUpdateCode);
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.EmailType)//修改邮箱号需要传入修改凭证
            {
                res = await UpdateAccountRequest.UpdateEmailInterface(NewUpdateInfo, VerifyToken, NewUpdateCode);
            }
            string DisplayText = string.Empty;
            // Example: EmailType with an empty VerifyToken picks TheSetupWasSuccessful, while
            // UserNameType always picks TheModificationWasSuccessful.
            if (VerifyType == SetViewModel.VerifyTypeNum.UserNameType || !string.IsNullOrEmpty(VerifyToken))
            {
                DisplayText = Language.TheModificationWasSuccessful;
            }
            else
            {
                DisplayText = Language.TheSetupWasSuccessful;
            }//修改成功的展示文字,当时v1时要么设置要么修改/v2时用户名修改/v2时已经绑定过手机邮箱
            #region 用户名修改
            // A server error for the username is shown on the NewUpdateInfo field and the window
            // stays open for another try.
            if (VerifyType == SetViewModel.VerifyTypeNum.UserNameType && res.ErrorCode != 0)//用户名修改错误时的报错
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject() {
                    ["state"] = "update failure",
                    ["update_type"] = VerifyType.ToString(),
                    ["update_info"] = NewUpdateInfo,
                    ["update_error_info"] = $"error_code:{res.ErrorCode},error_msg:{res.ErrorMessage}"
                });
                SetError("NewUpdateInfo", res.ErrorMessage);
                return;
            }
            #endregion
            #region 手机号占用
            else if (VerifyType == SetViewModel.VerifyTypeNum.PhoneType && res.ErrorCode == 41202)
            {
                // Error code 41202 for a phone change closes the input window before the yes/no
                // prompt, and it is not reopened whatever the answer.
                UpdateWnd.Close();
                //提示
                if (DialogMessageBox.Show(Language.TheMobilePhoneNumberHasBeenAssociatedWithAnotherAccountWhetherToChangeToTheCurrentAccountTheOriginalAccountDataWillBeLostAfterTheBindingPleaseBeCautiousAboutChangingTheBinding,
                        Language.TipsForChangingTies, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    //重绑覆盖
                    var d=await UpdateAccountRequest.AccountDeleteByConditionsInterface(NewUpdateInfo, 1);
                    // The rebind counts as done only when a response came back with error code 0;
                    // then the same publish and success dialog follow as in a normal success.
                    if (d != null && d.ErrorCode == 0)
                    {
                        LogUtil.LogInfo("update page update succeed,update_type:"+ VerifyType.ToString(), true);
                        //修改窗口关闭成功且修改成功
                        ContainerLocator.Container
                            .Resolve<IEventAggregator>()
                            .GetEvent<UpdateUserInfo>()
                            .Publish();//发布修改消息
                        // StringWindow carries the parent window and the text chosen above into
                        // the success popup.
                        ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow()
                            {
                                window = SetWindowwnd,
                                stringInfo = DisplayText
                            });
                    }
                    else
                    {
                        // The analytics event carries the code and message of the first update
                        // response, while the dialog shows the delete call's message, which is
                        // empty when no response came back.
                        VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject() {
                            ["state"] = "update failure",
                            ["update_type"] = VerifyType.ToString(),
                            ["update_info"] = NewUpdateInfo,
                            ["update_error_info"] = $"error_code:{res.ErrorCode},error_msg:{res.ErrorMessage}"
                        });
                        DialogMessageBox.Show(Language.FailedToRebind + ":" + d?.ErrorMessage);
                    }
                }
            }
            else
            {
                #endregion
                #region 其他错误
                // Any other non-zero code for phone or email is shown on the code field, since the
                // typed code is the input the user can change.
                if (VerifyType != SetViewModel.VerifyTypeNum.UserNameType && res.ErrorCode != 0)//其余修改的报错
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.UPDATE_PAGE, new JObject() {
                        ["state"] = "update failure",
                        ["update_type"] = VerifyType.ToString(),
                        ["update_info"] = NewUpdateCode,
                        ["update_error_info"] = $"error_code:{res.ErrorCode},error_msg:{res.ErrorMessage}"
                    });
                    SetError("NewUpdateCode", res.ErrorMessage);
                    return;
                }
                #endregion
                #region 修改成功
                // Closing comes first, then UpdateUserInfo is published so subscribers can reload
                // the account, then the success popup opens.
                LogUtil.LogInfo("update page update succeed: update_type:"+ VerifyType.ToString(), true);
                UpdateWnd.Close();
                ContainerLocator.Container
                    .Resolve<IEventAggregator>()
                    .GetEvent<UpdateUserInfo>()
                    .Publish();//发布修改消息
                ModalDialogManager.ShowDialog(DialogType.SeccusePopupPage, new StringWindow()
                {
                    window = SetWindowwnd,
                    stringInfo = DisplayText
                });
                #endregion
            }
        }

        /// <summary>
        /// Bound through AsyncDelegateCommand: validate NewUpdateInfo, request a code by SMS or
        /// email, record the outcome, then count down the button text.
        /// </summary>
        private async Task UpdateSendVerificationCode()
        {
            // Posted before validation, so every press is counted, including presses that fail
            // validation.
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE);//埋点
            //发送修改验证码
            ClearAllErrors();
            // Only NewUpdateInfo is validated because the code has not been received yet.
            var validationResult = validator.Validate(this, options => options.IncludeProperties(d => d.NewUpdateInfo));
            if (!validationResult.IsValid)
            {
                foreach (var p in validationResult.Errors)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE,
                        new JObject()
                        {
                            ["error_msg"] = "用户信息不合规：error_info:" + NewUpdateInfo + ",error_msg:" +
                                            p.ErrorMessage
                        });
                    SetError(p.PropertyName, p.ErrorMessage);
                }
                return;
            }
            HttpBaseResponse<VerificationCodeRequest.Response> res = null;
            #region 验证码发送
            // A server error is shown on NewUpdateInfo and returns before the countdown starts, so
            // the title stays unchanged.
            if (VerifyType == SetViewModel.VerifyTypeNum.PhoneType)
            {
                res = await VerificationCodeRequest.SendAsync(NewUpdateInfo);
                if (res.ErrorCode != 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE,
                        new JObject()
                        {
                            ["error_msg"] =
                                $"用户信息不合规：error_info:{NewUpdateInfo},error_code:{res.ErrorCode}.error_msg:{res.ErrorMessage}"
                        });
                    SetError("NewUpdateInfo", res.ErrorMessage);
                    return;
                }
            }
            else if (VerifyType == SetViewModel.VerifyTypeNum.EmailType)
            {
                res = await VerificationCodeRequest.SendAsyncEmail(NewUpdateInfo);
                if (res.ErrorCode != 0)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_FAILURE,
                        new JObject()
                        {
                            ["error_msg"] =
                                $"用户信息不合规：error_info:{NewUpdateInfo},error_code:{res.ErrorCode}.error_msg:{res.ErrorMessage}"
                        });
                    SetError("NewUpdateInfo", res.ErrorMessage);
                    return;
                }
            }
            // Reached only after validation passed and any send request returned code 0.
            VolcDataRequestManager.Instance.Post(VolcEvents.SEND_VCODE_SUCCEED, new JObject() { ["info"] = "用户信息规：info:" + NewUpdateInfo });
            #endregion
            // i runs from 60 down to 1, so the title reads "Resend(60S)" through "Resend(1S)",
            // each held for about one second, roughly 60 seconds in all.
            for (int i = 60; i > 0; i--)
            {
                SendVerificationCodeTitle = Language.Resend + $"({i}S)";
                await Task.Delay(1000);
            }
            // After the countdown the title drops the seconds suffix and shows the plain resend
            // text.
            SendVerificationCodeTitle = Language.Resend;
        }

        /// <summary>
        /// Also the handler for the close-window event subscribed in the constructor; it closes
        /// first and then logs.
        /// </summary>
        private void UpdateCancelcmd()
        {
            UpdateWnd.Close();
            LogUtil.LogInfo("update page cancel:" + VerifyType.ToString(), true);
        }
}

//修改窗口的验证规则
public class UpdatePasswordViewModelValidator : AbstractValidator<UpdatePasswordViewModel>
    {
        /// <summary>
        /// Two complementary When blocks test VerifyType, so for any view model exactly one set of
        /// password rules applies.
        /// </summary>
        public UpdatePasswordViewModelValidator()
        {
            When(d => d.VerifyType != SetViewModel.VerifyTypeNum.PrivacyPasswordType,
                () =>
                {
                    // An ordinary password must be non-empty and 6 to 16 characters long. The
                    // pattern needs a digit and a non-digit, or a letter and a non-letter, and
                    // rejects any character in U+4E00 to U+9FA5. "abc123" passes, while "abcdef"
                    // and "123456" fail it.
                    RuleFor(data => data.Password)
                        .NotEmpty().WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Password)
                        .Length(6, 16)
                        .WithMessage(Assets.LanguageSourse.Language.the_password_length_must_be_between_6To16_digits)
                        .Matches("((?=.*\\d)(?=.*\\D)|(?=.*[a-zA-Z])(?=.*[^a-zA-Z]))(?!^.*[\\u4E00-\\u9FA5].*$)")
                        .WithMessage(Assets.LanguageSourse.Language
                            .the_password_contains_at_least_two_of_the_alphanumeric_symbols);
                    // Must always fails, but the When with AllValidators limits it to a non-empty
                    // confirmation that differs from Password, giving the mismatch message.
                    // NotEmpty comes after that When, so it always applies and an empty
                    // confirmation shows the please-confirm message instead.
                    RuleFor(data => data.ConfirmPassword)
                        .Must(p => { return false; }).When(
                            data => !string.IsNullOrEmpty(data.ConfirmPassword) &&
                                    data.Password != data.ConfirmPassword,
                            ApplyConditionTo.AllValidators)
                        .WithMessage(Assets.LanguageSourse.Language
                            .the_confirmation_password_does_not_match_the_password)
                        .NotEmpty().WithMessage(Assets.LanguageSourse.Language.Please_Confirm_Your_Password);
                });
            // A privacy password must be 4 to 6 digits and nothing else: "1234" and "123456" pass,
            // "12a4" and "1234567" fail.
            When(d => d.VerifyType == SetViewModel.VerifyTypeNum.PrivacyPasswordType,
                () =>
                {
                    RuleFor(data => data.Password)
                        .NotEmpty().WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Password)
                        .Matches("^[0-9]{4,6}$")
                        .WithMessage(Assets.LanguageSourse.Language
                            .Input4_6DigitsPureNumber);
                    // The same confirmation logic as for the ordinary password, compared against
                    // the digit-only Password.
                    RuleFor(data => data.ConfirmPassword)
                        .Must(p => { return false; }).When(
                            data => !string.IsNullOrEmpty(data.ConfirmPassword) &&
                                    data.Password != data.ConfirmPassword,
                            ApplyConditionTo.AllValidators)
                        .WithMessage(Assets.LanguageSourse.Language
                            .the_confirmation_password_does_not_match_the_password)
                        .NotEmpty().WithMessage(Assets.LanguageSourse.Language.Please_Confirm_Your_Password);
                });


        }


    }
