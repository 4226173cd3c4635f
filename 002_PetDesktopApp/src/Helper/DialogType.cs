namespace PetDesktopApp.Helper
{
    /// <summary>
    /// ModalDialogManager 按此类型登记和打开窗口
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// Values are implicit ints in declaration order. Add new ones at the end if the int form
        /// is ever stored.
        /// </summary>
        Set,
        BlankSetFrame,
        UpgradeNormal,
        UpgradeDialog,
        StoryLineWindow,
        Guide,
        LimitedPackageWindow,
        ColdStartWindow,
        Login,
        Regist,
        VirtualCharatorSelect,
        VirtualCharatorDownload,
        MicrophonePrivacy,
        CaptchView,
        VerifyAccountPage,
        VerifyAccountPageDialog,
        UpdateAccountPage,
        VerifyPasswordPageDialog,
        UpdatePasswordPage,
        UpdatePasswordPageDialog,
        SeccusePopupPage,
        PaymentPopup,
        InstallationLocationPopup,
        GreenPopup,
        ActivityPaymentPopup,
        ActivityEmailWindow,
        TripartiteLogin,
        BuyCharacterWindow,
        CoinsNotEnough,
        ActivityPromote,
        ActivityPromoteQRcode,
        UserBirDateSetPopup,
        UserSexSetPopup,
        UserInfoCollectionPopup,
        GlobalPaymentPopup,
        FullScreenNotification,
        DiamondsBuyCoinsPopup,
        GetCoinsPopup,
    }
}
