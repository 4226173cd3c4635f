/*
 * Maps each DialogType to a factory registered with ModalDialogManager, so callers elsewhere can
 * open a window by type and get an object back. Some factories build a window, show it with
 * ShowDialog and, once it closes, return its DataContext, a property read from its view model, or
 * the window itself. Most of the others go through NonModalWndRegist, which keeps at most one open
 * window per DialogType in nonModalwindowHolder and brings an existing window back instead of
 * building another. The entry is dropped when the window's Closed event fires. RegisterTypes
 * separately names four login views for Prism navigation.
 */
using PetDesktopApp.Domain.Model;
using static PetDesktopApp.Domain.Model.CommonClassManage;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.ViewModels.Activity;
using PetDesktopApp.ViewModels.Login;
using PetDesktopApp.ViewModels.Popup;
using PetDesktopApp.ViewModels.ReceiveProps;
using PetDesktopApp.ViewModels.Set;
using PetDesktopApp.ViewModels.Upgrade;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetDesktopApp.Views.Activity;
using PetDesktopApp.Views.CustomMessageBox;
using PetDesktopApp.Views.Login;
using PetDesktopApp.Views.MicrophonePrivacy;
using PetDesktopApp.Views.Popup;
using PetDesktopApp.Views.Set;
using PetDesktopApp.Views.StoryLine;
using PetDesktopApp.Views.Upgrade;
using PetDesktopApp.Views.VirtualCharactorStore;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace PetDesktopApp
{
    /// <summary>
    /// The lambdas that call NonModalWndRegist capture this instance, so every factory shares the
    /// one table of open modeless windows held here.
    /// </summary>
    public class ShellModule : IModule
    {
        /// <summary>
        /// 模块初始化时调用，模块初始化逻辑应当放置在这里
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Login factory. When para is a LoginParameter with SteamSilentLogin set, no window is
            // shown: a LoginViewModel built with two null arguments performs the silent login, and
            // its result is returned directly. Otherwise a login window is shown modally and its
            // view model is returned.
            ModalDialogManager.Register(DialogType.Login, (object para) =>
            {
                if (para is LoginParameter loginPara && loginPara.SteamSilentLogin) //仅Steam静默登录
                {
                    var vmtmp = new PetDesktopApp.ViewModels.Login.LoginViewModel(null, null);
                    // Task.Run puts the async call on the thread pool and .Result blocks the
                    // caller until it finishes, so the factory can hand back the login result
                    // synchronously like the other factories.
                    return Task.Run(async () =>
                    {
                        return await vmtmp.SteamSilentLogin(); //静默login窗口
                    }).Result;
                }

                Window loginDlg;
                // An AREA of "cn" picks the Login window; any other value picks JpLogin.
                if (Config.AREA == "cn")  //中国用户登录
                {
                    loginDlg = new Login()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                }
                else  //海外用户登录
                {
                    loginDlg = new JpLogin()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                }

                // Nothing here assigns the login window's DataContext, so the view model is
                // whatever the window set up for itself during construction.
                PetDesktopApp.ViewModels.Login.LoginViewModel vm = loginDlg.DataContext as PetDesktopApp.ViewModels.Login.LoginViewModel;
                // This is true only when para is a LoginParameter with DisableAutoLogin set; a
                // null para or a para of any other type gives false.
                vm.DisableAutoLogin = para is LoginParameter disablePara && disablePara.DisableAutoLogin;

                // The as-cast with ?. yields null for both messages when para is not a
                // LoginParameter. Both values are set before ShowDialog, so they are in place when
                // the window loads.
                vm.TooltipMessageOnLoad = (para as LoginParameter)?.TooltipMessageOnLoad;
                vm.GreenPopupMessageOnLoad = (para as LoginParameter)?.GreenPopupMessageOnLoad;
                WindowHelper.BringToFront(loginDlg);
                // ShowDialog blocks until the login window closes, so the DataContext returned
                // next carries whatever state the login left on the view model.
                loginDlg.ShowDialog();
                return loginDlg.DataContext;
            });

            // Registration factory with the same area switch as login. Only JpRegister is given a
            // fresh RegisterViewModel here; Register keeps whatever DataContext it gives itself.
            // In both cases the DataContext is returned after the modal dialog closes.
            ModalDialogManager.Register(DialogType.Regist, (object para) =>
            {
                Window registDlg;
                if (Config.AREA == "cn")  //中国用户注册
                {
                    registDlg = new Register()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                }
                else  //海外用户注册
                {
                    registDlg = new JpRegister()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        DataContext = new RegisterViewModel()
                    };
                }

                WindowHelper.BringToFront(registDlg);
                registDlg.ShowDialog();
                return registDlg.DataContext;
            });

            // The settings window is modeless and single-instance through NonModalWndRegist. A
            // repeat request while it is open reactivates the existing window and passes the new
            // para to OnActive if the window implements that interface; the title is not rebuilt.
            ModalDialogManager.Register(DialogType.Set, (object para) =>
            {
                return NonModalWndRegist(DialogType.Set, para, (dlgType, p) =>
                {
                    string title = null;

                    // Only a string para becomes the title. For example, passing "Account" gives
                    // Set("Account"), while null or a non-string para gives Set(null).
                    var str = p as string;
                    if (str != null)
                    {
                        title = str;
                    }

                    var registDlg = new Set(title)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    return registDlg;
                });
            });

            // Character detail window, modeless and one at a time. The factory ignores para when
            // building the window, but para still reaches OnActive on reactivation if the window
            // supports it.
            ModalDialogManager.Register(DialogType.VirtualCharatorSelect, (object para) =>
            {
                return NonModalWndRegist(DialogType.VirtualCharatorSelect, para, (dlgType, p) =>
                {
                    var registDlg = new Views.VirtualCharactorStore.CharacterDetail()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    return registDlg;
                });
            });


            // Modal microphone privacy tip. It ignores para and returns the window's own
            // DataContext once the window closes.
            ModalDialogManager.Register(DialogType.MicrophonePrivacy, (object para) =>
            {
                var dlg = new MicrophonePrivacyTip()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                WindowHelper.BringToFront(dlg);
                dlg.ShowDialog();

                return dlg.DataContext;
            });

            // The caller supplies the download view model as para. It is wired both ways before
            // the modal show: the window becomes its HostWindow and it becomes the window's
            // DataContext. The same view model object is returned after closing.
            ModalDialogManager.Register(DialogType.VirtualCharatorDownload, (object para) =>
            {
                var vm = para as ResourceDownloadViewModel;

                var downloadDialog = new Views.VirtualCharactorStore.ResourceDownload()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                vm.HostWindow = downloadDialog;
                downloadDialog.DataContext = vm; //VM

                WindowHelper.BringToFront(downloadDialog);
                downloadDialog.ShowDialog();

                return downloadDialog.DataContext;
            });

            // Modal upgrade dialog. The VersionInfo comes from para, which is null for any other
            // type, and is passed to the view model together with the window.
            ModalDialogManager.Register(DialogType.UpgradeDialog, (object para) =>
            {
                var upgradeDialog = new Views.Upgrade.Upgrade()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                var vm = new UpgradeViewModel(para as PetService.Http.CheckVersion.VersionInfo, upgradeDialog);
                upgradeDialog.DataContext = vm;
                // When the view model reports Opacity 0 right after construction, the window is
                // made fully transparent before ShowDialog. The modal loop still runs while
                // nothing is visible.
                if (vm.Opacity == 0)
                {
                    upgradeDialog.Opacity = 0;
                }

                WindowHelper.BringToFront(upgradeDialog);
                upgradeDialog.ShowDialog();

                return upgradeDialog.DataContext;
            });

            // Modeless variant of the upgrade window, built the same way. It passes returnWnd
            // true, so callers get the Window itself rather than its view model, on first open and
            // on reactivation alike.
            ModalDialogManager.Register(DialogType.UpgradeNormal, (object para) =>
            {
                return NonModalWndRegist(DialogType.UpgradeNormal, para, (dlgType, p) =>
                {
                    var upgradeDialog = new Views.Upgrade.Upgrade()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    var vm = new UpgradeViewModel(p as PetService.Http.CheckVersion.VersionInfo, upgradeDialog);
                    upgradeDialog.DataContext = vm;

                    return upgradeDialog;
                }, true);
            });


            // The user guide is shown with Show, which returns at once, and the window itself is
            // returned. It is not stored in nonModalwindowHolder, so each request builds a new
            // window.
            ModalDialogManager.Register(DialogType.Guide, (object para) =>
            {
                var guideDialog = new Views.Guide.UserGuide()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                WindowHelper.BringToFront(guideDialog);
                guideDialog.Show();

                return guideDialog;
            });

            // Captcha dialog. A FirstLogin view model is created with the window and assigned
            // first, then its fields are filled from para according to area.
            ModalDialogManager.Register(DialogType.CaptchView, (object para) =>
            {
                var captcha = new CaptchaPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                captcha.DataContext = new FirstLogin(null, captcha);
                var vm = captcha.DataContext as FirstLogin;
                // In the "cn" area only a PhoneInfo para is used, and it also supplies the owner
                // window. Elsewhere only an EmailInfo para is used and no owner is set. A para of
                // the wrong type leaves the fields at their defaults.
                if (Config.AREA == "cn")
                {
                    if (para is PhoneInfo loginInfoClass)
                    {
                        vm.Phone = loginInfoClass.PhoneNum;
                        vm.VerificationCode = loginInfoClass.VerificationNum;
                        captcha.Owner = loginInfoClass.ThisWindow;
                    }
                }
                else
                {
                    if (para is EmailInfo emailInfo)
                    {
                        vm.Email = emailInfo.EmailNum;
                        vm.VerificationCode = emailInfo.VerificationNum;
                    }
                }

                WindowHelper.BringToFront(captcha);
                captcha.ShowDialog();
                // After the modal dialog closes, the caller gets the view model's
                // ErrorCodeInfoProperty, not the view model itself.
                return vm.ErrorCodeInfoProperty;
            });

            // Modeless account verification page. Owner is assigned before Show so CenterOwner has
            // a window to center on. The page is returned immediately and is not tracked as
            // single-instance.
            ModalDialogManager.Register(DialogType.VerifyAccountPage, (object para) =>
            {
                var verifyAccountPage = new VerifyAccountPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                verifyAccountPage.DataContext = new VerifyAccountViewModel(info, verifyAccountPage);
                (verifyAccountPage.DataContext as VerifyAccountViewModel).SetWindowwnd = info.SetWindow;
                verifyAccountPage.Owner = info.SetWindow;
                verifyAccountPage.Show();

                return verifyAccountPage;
            });

            // Modal form of the same page with identical setup. ShowDialog blocks, and the caller
            // receives UpdatePrivacySwitch read from the view model after the page closes.
            ModalDialogManager.Register(DialogType.VerifyAccountPageDialog, (object para) =>
            {
                var verifyAccountPage = new VerifyAccountPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                verifyAccountPage.DataContext = new VerifyAccountViewModel(info, verifyAccountPage);
                var vm = verifyAccountPage.DataContext as VerifyAccountViewModel;
                vm.SetWindowwnd = info.SetWindow;
                verifyAccountPage.Owner = info.SetWindow;
                verifyAccountPage.ShowDialog();

                return vm.UpdatePrivacySwitch;
            });

            // Modeless account update page, set up like the verification page and returned right
            // after Show.
            ModalDialogManager.Register(DialogType.UpdateAccountPage, (object para) =>
            {
                var updateAccountPage = new UpdateAccountPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                updateAccountPage.DataContext = new UpdateAccountViewModel(info, updateAccountPage);
                (updateAccountPage.DataContext as UpdateAccountViewModel).SetWindowwnd = info.SetWindow;
                updateAccountPage.Owner = info.SetWindow;
                updateAccountPage.Show();

                return updateAccountPage;
            });

            // Modal password verification page. It returns the view model's UpdatePrivacySwitch
            // once the page closes.
            ModalDialogManager.Register(DialogType.VerifyPasswordPageDialog, (object para) =>
            {
                var verifyPasswordPage = new VerifyPasswordPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                verifyPasswordPage.DataContext = new VerifyPasswordViewModel(info, verifyPasswordPage);
                var vm = verifyPasswordPage.DataContext as VerifyPasswordViewModel;
                vm.SetWindowwnd = info.SetWindow;
                verifyPasswordPage.Owner = info.SetWindow;
                verifyPasswordPage.ShowDialog();

                return vm.UpdatePrivacySwitch;
            });

            // Modeless password update page. Owner and SetWindowwnd are both set before Show, so
            // the owner is in place for CenterOwner.
            ModalDialogManager.Register(DialogType.UpdatePasswordPage, (object para) =>
            {
                var updatePasswordPage = new UpdatePasswordPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                updatePasswordPage.DataContext = new UpdatePasswordViewModel(info, updatePasswordPage);
                updatePasswordPage.Owner = info.SetWindow;
                (updatePasswordPage.DataContext as UpdatePasswordViewModel).SetWindowwnd = info.SetWindow;
                updatePasswordPage.Show();

                return updatePasswordPage;
            });

            // Modal password update page with the same wiring. It returns UpdatePrivacySwitch
            // after closing.
            ModalDialogManager.Register(DialogType.UpdatePasswordPageDialog, (object para) =>
            {
                var updatePasswordPage = new UpdatePasswordPage()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var info = para as PetDesktopApp.ViewModels.Set.SetViewModel.VerifyPageInfo;
                updatePasswordPage.DataContext = new UpdatePasswordViewModel(info, updatePasswordPage);
                updatePasswordPage.Owner = info.SetWindow;
                var vm = updatePasswordPage.DataContext as UpdatePasswordViewModel;
                vm.SetWindowwnd = info.SetWindow;
                updatePasswordPage.ShowDialog();

                return vm.UpdatePrivacySwitch;
            });

            // Success popup. para is cast to a StringWindow that carries the text and the owner
            // window. The popup is shown modeless and returned without tracking, so several can be
            // open at once.
            ModalDialogManager.Register(DialogType.SeccusePopupPage, (object para) =>
            {
                var para1 = para as StringWindow;
                var SeccusePopupPage = new SeccusePopupPage(para1.stringInfo)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = para1.window
                };
                SeccusePopupPage.Show();
                return SeccusePopupPage;
            });

            // Payment popup. Its DataContext is a SetViewModel resolved from Global.Container
            // rather than one built here, and its owner is Parentwnd from the PaymentInfo. With
            // returnWnd true, the caller gets the popup window.
            ModalDialogManager.Register(DialogType.PaymentPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.PaymentPopup, para, (dlgType, p) =>
                {
                    var tmp = p as PetDesktopApp.ViewModels.Set.SetViewModel.PaymentInfo;
                    var PaymentPopup = new PaymentPopup(tmp.From)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        DataContext = Global.Container.Resolve<SetViewModel>(),
                        Owner = tmp.Parentwnd
                    };
                    PaymentPopup.Show();
                    return PaymentPopup;
                }, true);
            });

            // Install location popup. The GameId from para goes into a new
            // InstallationLocationViewModel, and the settings window in Setwnd becomes the owner.
            ModalDialogManager.Register(DialogType.InstallationLocationPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.InstallationLocationPopup, para, (dlgType, p) =>
                {
                    var tmp = p as PetDesktopApp.ViewModels.Set.SetViewModel.InstallationLocationInfoClass;

                    var installationLocationPopup = new InstallationLocationPopup()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    var vm = new PetDesktopApp.ViewModels.Set.InstallationLocationViewModel(tmp.GameId, installationLocationPopup);
                    installationLocationPopup.DataContext = vm;

                    installationLocationPopup.Owner = tmp.Setwnd;
                    return installationLocationPopup;
                });
            });

            // Green popup, with text and owner taken from GreenPopupInfo. It is one at a time, so
            // a second request while it is open only reactivates the first window; the shown text
            // is not replaced unless the window handles OnActive.
            ModalDialogManager.Register(DialogType.GreenPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.GreenPopup, para, (dlgType, p) =>
                {
                    GreenPopupInfo obj = p as GreenPopupInfo;
                    var greenPopup = new GreenPopup(obj.greenpopuptext)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = obj.loginwnd
                    };
                    return greenPopup;
                });
            });

            // The cold start window receives a ConcurrentQueue of SiteMessageList from para and
            // passes it to ColdStartViewModel together with the window.
            ModalDialogManager.Register(DialogType.ColdStartWindow, (object para) =>
            {
                return NonModalWndRegist(DialogType.ColdStartWindow, para, (dlgType, p) =>
                {
                    var tmp = p as ConcurrentQueue<PetService.Http.Activity.SiteMessageList>;

                    var actWin = new ColdStartWindow()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    var vm = new PetDesktopApp.ViewModels.Activity.ColdStartViewModel(tmp, actWin);
                    actWin.DataContext = vm;

                    return actWin;
                });
            });

            // This factory reads para directly rather than p. NonModalWndRegist passes para
            // through unchanged as p, so both refer to the same ActivityList queue.
            ModalDialogManager.Register(DialogType.LimitedPackageWindow, (object para) =>
            {
                return NonModalWndRegist(DialogType.LimitedPackageWindow, para, (dlgType, p) =>
                {
                    var obj = para as ConcurrentQueue<PetService.Http.Activity.ActivityList>;

                    var actWin = new LimitedPackageWindow()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    var vm = new PetDesktopApp.ViewModels.Activity.LimitedPackageViewModel(obj, actWin);
                    actWin.DataContext = vm;

                    return actWin;
                });
            });

            // Activity payment popup built from AcyivityToAcyivityPaymentInfo. The activity data
            // goes to the constructor, and ActivityWnd becomes the owner.
            ModalDialogManager.Register(DialogType.ActivityPaymentPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.ActivityPaymentPopup, para, (dlgType, p) =>
                {
                    var obj = p as ColdStartViewModel.AcyivityToAcyivityPaymentInfo;
                    var greenPopup = new ActivityPaymentPopup(obj.ActivityInfo)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = obj.ActivityWnd
                    };
                    return greenPopup;
                });
            });

            // Activity email window. It takes MainId and From from ActivityEmailInfo and is owned
            // by the info's wnd.
            ModalDialogManager.Register(DialogType.ActivityEmailWindow, (object para) =>
            {
                return NonModalWndRegist(DialogType.ActivityEmailWindow, para, (dlgType, p) =>
                {
                    var obj = p as PetDesktopApp.ViewModels.Set.SetViewModel.ActivityEmailInfo;
                    var actWin = new ActivityEmailWindow(obj.MainId, obj.From)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = obj.wnd
                    };

                    return actWin;
                });
            });

            // Story line window. It receives the whole StoryOpenInfo and centers on screen without
            // an owner.
            ModalDialogManager.Register(DialogType.StoryLineWindow, (object para) =>
            {
                return NonModalWndRegist(DialogType.StoryLineWindow, para, (dlgType, p) =>
                {
                    var obj = p as ColdStartViewModel.StoryOpenInfo;
                    var actWin = new StoryLineWindow(obj)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    return actWin;
                });
            });

            // Third-party login window. The type and IsSet values from TripartitleLogininfo are
            // passed to the constructor, and obj.wnd becomes the owner.
            ModalDialogManager.Register(DialogType.TripartiteLogin, (object para) =>
            {
                return NonModalWndRegist(DialogType.TripartiteLogin, para, (dlgType, p) =>
                {
                    var obj = p as TripartitleLogininfo;
                    var actWin = new TripartiteLogin(obj.type, obj.IsSet)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = obj.wnd
                    };

                    return actWin;
                });
            });


            // Character purchase window, built from BuyCharacterInfo and owned by its window. With
            // returnWnd true, the caller receives the Window.
            ModalDialogManager.Register(DialogType.BuyCharacterWindow, (object para) =>
            {
                return NonModalWndRegist(DialogType.BuyCharacterWindow, para, (dlgType, p) =>
                {
                    var obj = p as SetViewModel.BuyCharacterInfo;
                    var actWin = new BuyCharacterWindow(obj)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = obj.window
                    };

                    return actWin;
                }, true);
            });

            // Coins-not-enough prompt. para is the owner Window itself, and any other para leaves
            // the prompt without an owner.
            ModalDialogManager.Register(DialogType.CoinsNotEnough, (object para) =>
            {
                return NonModalWndRegist(DialogType.CoinsNotEnough, para, (DlgType, p) =>
                {
                    var parent = p as Window;

                    var win = new CoinsNotEnough()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = parent
                    };

                    return win;
                });
            });

            // The promote window and the QR-code window below both use PromotePageInfo:
            // RelatedPopupData goes to the constructor and ParantWindow becomes the owner. Each
            // has its own DialogType, so both can be open at the same time.
            ModalDialogManager.Register(DialogType.ActivityPromote, (object para) =>
            {
                return NonModalWndRegist(DialogType.ActivityPromote, para, (DlgType, p) =>
                {
                    var pageInfo = p as PromotePageInfo;

                    var win = new ActivityPromote(pageInfo.RelatedPopupData)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = pageInfo.ParantWindow
                    };

                    return win;
                });
            });

            ModalDialogManager.Register(DialogType.ActivityPromoteQRcode, (object para) =>
            {
                return NonModalWndRegist(DialogType.ActivityPromoteQRcode, para, (DlgType, p) =>
                {
                    var pageInfo = p as PromotePageInfo;

                    var win = new ActivityPromoteQRcode(pageInfo.RelatedPopupData)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = pageInfo.ParantWindow
                    };

                    return win;
                });
            });

            // The birthday popup and the sex popup below each receive the full
            // WndAddStringInfoClass and are owned by its Parentwnd.
            ModalDialogManager.Register(DialogType.UserBirDateSetPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.UserBirDateSetPopup, para, (DlgType, p) =>
                {
                    var info = p as SetViewModel.WndAddStringInfoClass;
                    var popup = new UserBirDateSetPopup(info)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = info.Parentwnd
                    };

                    return popup;
                });
            });

            ModalDialogManager.Register(DialogType.UserSexSetPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.UserSexSetPopup, para, (DlgType, p) =>
                {
                    var info = p as SetViewModel.WndAddStringInfoClass;
                    var popup = new UserSexSetPopup(info)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = info.Parentwnd
                    };

                    return popup;
                });
            });

            // Modal info-collection popup. It uses para only if it is a string (otherwise null)
            // and returns the window itself after it closes.
            ModalDialogManager.Register(DialogType.UserInfoCollectionPopup, (object para) =>
            {
                var userInfoCollectionPopup = new UserInfoCollectionPopup(para as string)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                userInfoCollectionPopup.ShowDialog();
                return userInfoCollectionPopup;
            });

            // Global payment popup, built like the birthday popup from WndAddStringInfoClass and
            // owned by its Parentwnd.
            ModalDialogManager.Register(DialogType.GlobalPaymentPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.GlobalPaymentPopup, para, (DlgType, p) =>
                {
                    var info = p as SetViewModel.WndAddStringInfoClass;
                    var popup = new GlobalPaymentPopup(info)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = info.Parentwnd
                    };

                    return popup;
                });
            });

            // Full-screen notification. The caller's ReceiveAllPropsNotificationViewModel becomes
            // the DataContext and gets the new window as its ParentWnd.
            ModalDialogManager.Register(DialogType.FullScreenNotification, (object para) =>
            {
                return NonModalWndRegist(DialogType.FullScreenNotification, para, (DlgType, p) =>
                {
                    var info = p as ReceiveAllPropsNotificationViewModel;
                    var modal = new FullScreenNotificationWindow()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    info.ParentWnd = modal;                    
                    // The existing callback is copied into a local before it is replaced. The new
                    // callback closes the window and then runs the old one; reading
                    // info.CloseCallback inside the lambda would find the lambda itself and
                    // recurse. The factory only runs when no window of this type is open, so the
                    // wrapping happens once per window.
                    Action closeCallback = info.CloseCallback;
                    info.CloseCallback = new Action(() =>
                    {
                        modal.Close();
                        closeCallback?.Invoke();
                    });
                    modal.DataContext = info;

                    return modal;
                });
            });

            // Diamond purchase popup. The para Window is used both as the view model's ParentWnd
            // and as the popup's owner, and returnWnd true gives the caller the popup window.
            ModalDialogManager.Register(DialogType.DiamondsBuyCoinsPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.DiamondsBuyCoinsPopup, para, (DlgType, p) =>
                {
                    var info = p as Window;
                    var modal = new DiamondsBuyCoinsPopup()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    var vm = new DiamondsBuyCoinsViewModel(modal);
                    vm.ParentWnd = info;
                    modal.DataContext = vm;
                    modal.Owner = info;

                    return modal;
                }, true);
            });

            // Get-coins popup, owned by the para Window when para is one.
            ModalDialogManager.Register(DialogType.GetCoinsPopup, (object para) =>
            {
                return NonModalWndRegist(DialogType.GetCoinsPopup, para, (DlgType, p) =>
                {
                    var parent = p as Window;

                    var win = new GetCoinsPopup()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = parent
                    };

                    return win;
                });
            });

            // BlankSetFrame receives the NavigateAndParam from para in its constructor; a para of
            // another type gives it null.
            ModalDialogManager.Register(DialogType.BlankSetFrame, (object para) =>
            {
                return NonModalWndRegist(DialogType.BlankSetFrame, para, (DlgType, p) =>
                {
                    var navigationPara = p as NavigateAndParam;

                    var win = new BlankSetFrame(navigationPara)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    return win;
                });
            });
        }

        /// <summary>
        /// Table of open modeless windows, one per DialogType. An entry exists from its creation in
        /// NonModalWndRegist until that window's Closed event fires.
        /// </summary>
        private Dictionary<DialogType, Window> nonModalwindowHolder = new Dictionary<DialogType, Window>();

        /// <summary>
        /// Returns true while a window of this type opened through NonModalWndRegist has not yet
        /// closed. Windows shown directly by other factories never appear here.
        /// </summary>
        public bool IsNonModalWndOpened(DialogType dlgType)
        {
            return nonModalwindowHolder.ContainsKey(dlgType);
        }

        /// <summary>
        /// Single-instance opener for modeless windows. createWindowProcess only builds the window;
        /// this method shows and activates it. returnWnd chooses whether the caller gets the Window
        /// or its DataContext, on both paths. For example, the first Set request creates and stores
        /// a window, a second request while it is open takes the early branch, and a request after
        /// it closes builds a fresh one.
        /// </summary>
        private object NonModalWndRegist(DialogType dlgType, object para, Func<DialogType, object, Window> createWindowProcess, bool returnWnd=false)
        {
            if (nonModalwindowHolder.ContainsKey(dlgType))
            {
                Window existWnd = nonModalwindowHolder[dlgType];
                // Show and Activate alone would leave a minimized window minimized, so its state
                // is restored first.
                if (existWnd.WindowState == WindowState.Minimized)
                {
                    existWnd.WindowState = WindowState.Normal;
                }
                existWnd.Show();                
                existWnd.Activate();

                // Windows that implement INonModalWndWithAppendPara receive the new para through
                // OnActive; other windows ignore para on reuse.
                INonModalWndWithAppendPara pwnd = existWnd as INonModalWndWithAppendPara;
                if(pwnd != null)
                {
                    pwnd.OnActive(para);
                }

                if (returnWnd)
                {
                    return existWnd;
                }
                return existWnd.DataContext;
            }

            var thisWnd = createWindowProcess(dlgType, para);
            // Tag carries the key so OnNonModalWndClosed can find the entry from the sender alone.
            thisWnd.Tag = dlgType;
            // The entry is written before showing, so IsNonModalWndOpened reports true from this
            // point on.
            nonModalwindowHolder[dlgType] = thisWnd;           
            thisWnd.Show();          
            thisWnd.Activate();
            // This handler removes the entry on close. Without it, later requests would find the
            // closed window and call Show on it, which WPF does not allow for a closed window.
            thisWnd.Closed += OnNonModalWndClosed;

            if (returnWnd)
            {
                return thisWnd;
            }
            return thisWnd.DataContext;
        }

        /// <summary>
        /// Detaches the handler first, so the closed window no longer references this module. It
        /// then removes the table entry named by Tag; a sender whose Tag is not a DialogType is
        /// ignored.
        /// </summary>
        private void OnNonModalWndClosed(object sender, EventArgs e)
        {
            (sender as Window).Closed -= OnNonModalWndClosed;

            if ((sender as Window).Tag is DialogType dlgType)
            {
                if (nonModalwindowHolder.ContainsKey(dlgType))
                {
                    nonModalwindowHolder.Remove(dlgType);
                }
            }
        }

        /// <summary>
        /// 此方法是对于模块中的类型进行一些注册而设计
        /// </summary>
        /// <param name="containerRegistry"></param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registers the four login views for Prism region navigation under these names, so a
            // login window can switch between them by string.
            containerRegistry.RegisterForNavigation<PhoneLogin>("PhoneLogin");
            containerRegistry.RegisterForNavigation<UsernameLogin>("UsernameLogin");
            containerRegistry.RegisterForNavigation<JpEmailLogin>("JpEmailLogin");
            containerRegistry.RegisterForNavigation<JpUsernameLogin>("JpUsernameLogin");
        }
    }
}
