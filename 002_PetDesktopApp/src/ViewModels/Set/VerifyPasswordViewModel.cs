/*
 * Runs a modal check of the user's privacy password, a code of 4 to 6 digits, for the flow named
 * by VerifyType. The password is read straight from a PasswordBox that the view hands over when it
 * loads. It is checked with FluentValidation on focus loss and on submit, then sent as an MD5 hash
 * for server checking. A successful check, or a confirmed run of the forgot-password dialog, sets
 * UpdatePrivacySwitch to true. Failures show as errors on Password and are posted as analytics
 * events.
 */
using System.Windows.Input;

using Prism.Commands;
using PetService.Http.Setting;
using PetService.Http;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Control;
using FluentValidation;

using System.Windows.Controls;
using System.Windows;

using static PetDesktopApp.ViewModels.Set.SetViewModel;

namespace PetDesktopApp.ViewModels.Set
{
    /// <summary>
    /// 验证账户页面的验证规则
    /// </summary>
    public class VerifyPasswordViewModelValidator : AbstractValidator<VerifyPasswordViewModel>
    {
        /// <summary>
        /// Password must be present and consist of 4 to 6 digits. "1234" and "123456" pass, while
        /// "123", "1234567" and "12a4" fail the pattern.
        /// </summary>
        public VerifyPasswordViewModelValidator()
        {
            RuleFor(data => data.Password)
                    .NotEmpty().WithMessage(Assets.LanguageSourse.Language.Please_Enter_Your_Password)
                    .Matches("^[0-9]{4,6}$").WithMessage(Assets.LanguageSourse.Language.Input4_6DigitsPureNumber);                     
        }
    }

    /// <summary>
    /// Validation errors are stored through the base class's SetError and ClearError, keyed by
    /// property name.
    /// </summary>
    public class VerifyPasswordViewModel : ValidatableBindableBase
    {
        private PasswordBox passwordBox;
        private VerifyPasswordViewModelValidator validator;
        private Window wnd;//隐私口令页面窗口的引用
        /// <summary>
        /// 验证口令来源的枚举
        /// </summary>
        private VerifyTypeNum _verifytype;
        /// <summary>
        /// 标志是否更新隐私口令设置开关状态
        /// </summary>
        public bool UpdatePrivacySwitch;
        /// <summary>
        /// 这个页面发生什么就写什么
        /// </summary>
        public VerifyTypeNum VerifyType
        {
            get { return _verifytype; }
            set { SetProperty(ref _verifytype, value); }
        }
        private string _phone;
        /// <summary>
        /// 保存手机号
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }
        private string _email;
        /// <summary>
        /// 保存邮箱
        /// </summary>
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        private bool? _passwordset;
        /// <summary>
        /// 是否有隐私口令的信息 用来判断是否显示忘记隐私口令按钮
        /// </summary>
        public bool? PasswordSet
        {
            get { return _passwordset; }
            set { SetProperty(ref _passwordset, value); }
        }

        /// <summary>
        /// 只验证某一个属性
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool ValidateProperty(string propertyName)
        {
            // Only the named property's errors are cleared and checked again, so errors on other
            // properties stay as they are.
            ClearError(propertyName);
            var result = validator.Validate(this, options => options.IncludeProperties(propertyName));
            if (result.IsValid) return true;

            foreach (var failure in result.Errors)
            {
                SetError(failure.PropertyName, failure.ErrorMessage);
            }
            return false;
        }

        /// <summary>
        /// 本界面的密码框不绑定 通过手动获取赋值来获取值
        /// </summary>
        public string Password
        {
            get
            {
                // Null until the PasswordBox has been supplied through OnPasswordBoxLoadedCmd.
                return passwordBox?.Password;
            }
            set
            {
                // Requires the PasswordBox to be loaded already; each assignment is validated at
                // once.
                passwordBox.Password = value;
                ValidateProperty(nameof(Password));
            }
        }

        /// <summary>
        /// 保持修改隐私口令窗口的引用 为了传递个修改隐私口令的界面 让修改隐私口令的页面成为模态子窗口的父窗口
        /// </summary>
        private Window _setwindowwnd;
        public Window SetWindowwnd
        {
            get
            {
                return _setwindowwnd;
            }
            set { SetProperty(ref _setwindowwnd, value); }
        }

        public ICommand OnWindowLoadedCmd { get; set; }
        /// <summary>
        /// 页面弹出前的初始化
        /// </summary>
        /// <param name="info"></param>
        public VerifyPasswordViewModel(VerifyPageInfo info,Window wnd)
        {
            // Copies the caller's context. Phone, Email and PasswordSet are passed on unchanged if
            // the user takes the forgot-password path.
            VerifyType=info.VerifyTypeInfo;
            Phone = info.PhoneInfo;
            Email= info.EmailInfo;
            PasswordSet=info.PasswordInfo;
            validator = new VerifyPasswordViewModelValidator();

            OnWindowLoadedCmd = new DelegateCommand<Window>(OnWindowLoaded);
            // The view passes its PasswordBox here because the password is not data bound. From
            // then on, validation runs each time the box loses focus.
            OnPasswordBoxLoadedCmd = new DelegateCommand<PasswordBox>((psb) =>
            {
                passwordBox = psb;
                passwordBox.LostFocus += (s, e) =>
                {
                    ValidateProperty(nameof(Password));
                };
            });

            VerifyPasswordOnCloseCmd = new DelegateCommand(VerifyPasswordOnClose);
            VerifyPasswordSubmitCmd = new DelegateCommand(VerifyPasswordSubmit);
            CancleCmd = new DelegateCommand(Canclecmd);
            ForegetPrivacyPsdCmd = new DelegateCommand(ForegetPrivacyPsd);
            LogUtil.LogInfo($"verify page begin:{VerifyType}", true);
            // wnd may later be replaced by OnWindowLoaded.
            this.wnd = wnd;
        }

        /// <summary>
        /// (取消或按下键盘返回键或弹窗关闭按钮)在重置隐私口令的流程里取消或退出时取消重置
        /// </summary>
        private void Canclecmd()
        {
           
            LogUtil.LogInfo($"verify page cancel:{VerifyType}", true);
            wnd.Close();
        }

        /// <summary>
        /// 验证隐私口令按钮
        /// </summary>
        private async void VerifyPasswordSubmit()
        {           
            LogUtil.LogInfo($"Verify Page Next,verify_type:{VerifyType},verify_method: Original Password", true);
            // All earlier errors are cleared so that only the current failures remain visible.
            ClearAllErrors();
            var result = validator.Validate(this);
            // Each failure is both posted and shown, and no request is sent while any failure
            // remains.
            if (result.Errors != null && result.Errors.Count > 0)
            {
                foreach (var failure in result.Errors)
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, new Newtonsoft.Json.Linq.JObject
                    {
                        ["static"] = "next_error",
                        ["verify_type"] = VerifyType.ToString(),
                        ["verify_error"] = failure.ErrorMessage
                    });
                    SetError(failure.PropertyName, failure.ErrorMessage);
                }
                return;
            }

            // Only the MD5 hash of the entered password is sent.
            var res = await VerifyCodeRequest.VerifyPrivacyPasswordByUser(MD5Helper.CalculateStringMd5(Password));
            // ErrorCode 0 is the only success; a null response falls into the failure branch.
            if (res != null && res.ErrorCode == 0)
            {
                LogUtil.LogInfo($"Verify Page Next Succeed,verify_type:{VerifyType},verify_method: Original Password", true);
                // Set before Close so the flag is already true when the window closes.
                UpdatePrivacySwitch = true;
                wnd.Close();
            }
            else
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.VERIFY_PAGE, new Newtonsoft.Json.Linq.JObject
                {
                    ["state"] = "next_failure",
                    ["verify_type"] = VerifyType.ToString(),
                    ["verify_error_info"] = $"error_code:{res?.ErrorCode},error_msg:{res?.ErrorMessage}"
                });
                SetError(nameof(Password), res?.ErrorMessage);
            }
        }
        public ICommand OnPasswordBoxLoadedCmd { get; set; }


        /// <summary>
        /// 在没有成功的情况下关闭
        /// </summary>
        private void VerifyPasswordOnClose()
        {
            // Only logs, leaving UpdatePrivacySwitch untouched.
            LogUtil.LogInfo($"verify page cancel:{VerifyType}", true);
        }
        /// <summary>
        /// 页面加载完成忧郁触发更新xaml中的wnd属性
        /// </summary>
        /// <param name="window"></param>
        private void OnWindowLoaded(Window window)
        {
            // Replaces the window given to the constructor with the one that raised Loaded.
            wnd = window;
        }

        public ICommand ForegetPrivacyPsdCmd { get; set; }
        /// <summary>
        /// 点击忘记隐私口令按钮
        /// </summary>
        private void ForegetPrivacyPsd()
        {
            // This window closes before the account verification dialog opens. The same
            // verification type and contact details are passed on, with no token.
            wnd.Close();
            LogUtil.LogInfo($"privacy password find:{VerifyType}", true);
            if ((bool)ModalDialogManager.ShowDialog(DialogType.VerifyAccountPageDialog,
                new VerifyPageInfo() { 
                    VerifyTypeInfo=this.VerifyType,
                    VerifyToken=null,
                    PhoneInfo=this.Phone,
                    EmailInfo=this.Email,
                PasswordInfo=this.PasswordSet,
                SetWindow=SetWindowwnd}))
            {
                // Only a true dialog result marks the switch for update.
                UpdatePrivacySwitch = true;
            }

        }

        /// <summary>
        /// 签名操作用的确认验证
        /// </summary>
        public ICommand VerifyPasswordSubmitCmd { get; set; }
        public ICommand CancleCmd { get; set; }
        public ICommand VerifyPasswordOnCloseCmd { get; set; }
    }
}
