namespace PetDesktopApp.Assets.LanguageSourse {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PetDesktopApp.Assets.LanguageSourse.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AbroadEmail {
            get {
                return ResourceManager.GetString("AbroadEmail", resourceCulture);
            }
        }
        
        public static string account {
            get {
                return ResourceManager.GetString("account", resourceCulture);
            }
        }
        
        public static string Account_Password_Login {
            get {
                return ResourceManager.GetString("Account_Password_Login", resourceCulture);
            }
        }
        
        public static string AccountID {
            get {
                return ResourceManager.GetString("AccountID", resourceCulture);
            }
        }
        
        public static string achievement {
            get {
                return ResourceManager.GetString("achievement", resourceCulture);
            }
        }
        
        public static string active_dialogue_frequency_development {
            get {
                return ResourceManager.GetString("active_dialogue_frequency_development", resourceCulture);
            }
        }
        
        public static string ActivityTab {
            get {
                return ResourceManager.GetString("ActivityTab", resourceCulture);
            }
        }
        
        public static string AddTo {
            get {
                return ResourceManager.GetString("AddTo", resourceCulture);
            }
        }
        
        public static string adjust_the_size_of_your_ai_partner_to_your_liking {
            get {
                return ResourceManager.GetString("adjust_the_size_of_your_ai_partner_to_your_liking", resourceCulture);
            }
        }
        
        public static string after_opening_the_ai_partner_can_recognize_the_text_content_in_the_genshin_screen_so_as_to_better_help_you {
            get {
                return ResourceManager.GetString("after_opening_the_ai_partner_can_recognize_the_text_content_in_the_genshin_screen_so_as" +
                        "_to_better_help_you", resourceCulture);
            }
        }
        
        public static string after_opening_we_will_only_read_the_screen_of_a_specific_application_currently_only_genshin_oh_unauthorized_do_not_read {
            get {
                return ResourceManager.GetString("after_opening_we_will_only_read_the_screen_of_a_specific_application_currently_only_g" +
                        "enshin_oh_unauthorized_do_not_read", resourceCulture);
            }
        }
        
        public static string AfterBindingAQqAccountToTheCurrentAccountTheOriginalAccountWillNotBeAbleToLogInWithQq {
            get {
                return ResourceManager.GetString("AfterBindingAQqAccountToTheCurrentAccountTheOriginalAccountWillNotBeAbleToLogInWithQ" +
                        "q", resourceCulture);
            }
        }
        
        public static string AfterBindingAWeChatAccountToTheCurrentAccountTheOriginalAccountWillNotBeAbleToLogInWithWeChat {
            get {
                return ResourceManager.GetString("AfterBindingAWeChatAccountToTheCurrentAccountTheOriginalAccountWillNotBeAbleToLogInW" +
                        "ithWeChat", resourceCulture);
            }
        }
        
        public static string AfterCancellationTheDataCannotBeRecoveredIncludingButNotLimitedToChatHistoryComicCoinsCharactersSkinsAndPropsInTheAccount {
            get {
                return ResourceManager.GetString("AfterCancellationTheDataCannotBeRecoveredIncludingButNotLimitedToChatHistoryComicCoin" +
                        "sCharactersSkinsAndPropsInTheAccount", resourceCulture);
            }
        }
        
        public static string AfterOpeningTheChatHistoryWillBeLockedAfterClickingViewHistoryAtTheTopOfTheDialogBoxYouNeedToEnterThePasswordToViewTheHistoryAndItWillBeLockedAgainAfterClosingTheMainInterface {
            get {
                return ResourceManager.GetString("AfterOpeningTheChatHistoryWillBeLockedAfterClickingViewHistoryAtTheTopOfTheDialogBoxY" +
                        "ouNeedToEnterThePasswordToViewTheHistoryAndItWillBeLockedAgainAfterClosingTheMa" +
                        "inInterface", resourceCulture);
            }
        }
        
        public static string AfterUnbindingYouWillNotBeAbleToLogInWithWeChatAreYouSureYouWantToUnbind {
            get {
                return ResourceManager.GetString("AfterUnbindingYouWillNotBeAbleToLogInWithWeChatAreYouSureYouWantToUnbind", resourceCulture);
            }
        }
        
        public static string age_of_the_earth {
            get {
                return ResourceManager.GetString("age_of_the_earth", resourceCulture);
            }
        }
        
        public static string ai_output_language_settings {
            get {
                return ResourceManager.GetString("ai_output_language_settings", resourceCulture);
            }
        }
        
        public static string AITool {
            get {
                return ResourceManager.GetString("AITool", resourceCulture);
            }
        }
        
        public static string an_error_occurred_while_selecting_an_audio_device_please_check_the_audio_input_and_output_device_on_your_computer_and_set_it_up {
            get {
                return ResourceManager.GetString("an_error_occurred_while_selecting_an_audio_device_please_check_the_audio_input_and_ou" +
                        "tput_device_on_your_computer_and_set_it_up", resourceCulture);
            }
        }
        
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        public static string app_title_cn {
            get {
                return ResourceManager.GetString("app_title_cn", resourceCulture);
            }
        }
        
        public static string app_title_en {
            get {
                return ResourceManager.GetString("app_title_en", resourceCulture);
            }
        }
        
        public static string app_title_jp {
            get {
                return ResourceManager.GetString("app_title_jp", resourceCulture);
            }
        }
        
        public static string app_title_txj {
            get {
                return ResourceManager.GetString("app_title_txj", resourceCulture);
            }
        }
        
        public static string Archive {
            get {
                return ResourceManager.GetString("Archive", resourceCulture);
            }
        }
        
        public static string archives1 {
            get {
                return ResourceManager.GetString("archives1", resourceCulture);
            }
        }
        
        public static string archives2 {
            get {
                return ResourceManager.GetString("archives2", resourceCulture);
            }
        }
        
        public static string Are_You_Adult {
            get {
                return ResourceManager.GetString("Are_You_Adult", resourceCulture);
            }
        }
        
        public static string are_you_sure {
            get {
                return ResourceManager.GetString("are_you_sure", resourceCulture);
            }
        }
        
        public static string are_you_sure_you_want_to_leave_me {
            get {
                return ResourceManager.GetString("are_you_sure_you_want_to_leave_me", resourceCulture);
            }
        }
        
        public static string ask_for_information {
            get {
                return ResourceManager.GetString("ask_for_information", resourceCulture);
            }
        }
        
        public static string at_any_time_tapping_this_button_allows_your_ai_partner_to_listen_to_you {
            get {
                return ResourceManager.GetString("at_any_time_tapping_this_button_allows_your_ai_partner_to_listen_to_you", resourceCulture);
            }
        }
        
        public static string audio_component_processing_failed {
            get {
                return ResourceManager.GetString("audio_component_processing_failed", resourceCulture);
            }
        }
        
        public static string AuthenticatedByLoginPassword {
            get {
                return ResourceManager.GetString("AuthenticatedByLoginPassword", resourceCulture);
            }
        }
        
        public static string AuthenticatedWithTheOriginalPassword {
            get {
                return ResourceManager.GetString("AuthenticatedWithTheOriginalPassword", resourceCulture);
            }
        }
        
        public static string AuthenticationCodeInputPrompt {
            get {
                return ResourceManager.GetString("AuthenticationCodeInputPrompt", resourceCulture);
            }
        }
        
        public static string AuthenticationCodeLogin {
            get {
                return ResourceManager.GetString("AuthenticationCodeLogin", resourceCulture);
            }
        }
        
        public static string Auto_Sign_In {
            get {
                return ResourceManager.GetString("Auto_Sign_In", resourceCulture);
            }
        }
        
        public static string backpack {
            get {
                return ResourceManager.GetString("backpack", resourceCulture);
            }
        }
        
        public static string BasicTasks {
            get {
                return ResourceManager.GetString("BasicTasks", resourceCulture);
            }
        }
        
        public static string Beta_Terms_and_Regulations {
            get {
                return ResourceManager.GetString("Beta_Terms_and_Regulations", resourceCulture);
            }
        }
        
        public static string BilibiliOfficialAccount {
            get {
                return ResourceManager.GetString("BilibiliOfficialAccount", resourceCulture);
            }
        }
        
        public static string Bind {
            get {
                return ResourceManager.GetString("Bind", resourceCulture);
            }
        }
        
        public static string BindingFailed {
            get {
                return ResourceManager.GetString("BindingFailed", resourceCulture);
            }
        }
        
        public static string BindQQ {
            get {
                return ResourceManager.GetString("BindQQ", resourceCulture);
            }
        }
        
        public static string BindQQSourceText {
            get {
                return ResourceManager.GetString("BindQQSourceText", resourceCulture);
            }
        }
        
        public static string BindWeChat {
            get {
                return ResourceManager.GetString("BindWeChat", resourceCulture);
            }
        }
        
        public static string BindWeChatSourceText {
            get {
                return ResourceManager.GetString("BindWeChatSourceText", resourceCulture);
            }
        }
        
        public static string biography {
            get {
                return ResourceManager.GetString("biography", resourceCulture);
            }
        }
        
        public static string birthdate {
            get {
                return ResourceManager.GetString("birthdate", resourceCulture);
            }
        }
        
        public static string birthday {
            get {
                return ResourceManager.GetString("birthday", resourceCulture);
            }
        }
        
        public static string BoredomBubbleMessage {
            get {
                return ResourceManager.GetString("BoredomBubbleMessage", resourceCulture);
            }
        }
        
        public static string BuyNow {
            get {
                return ResourceManager.GetString("BuyNow", resourceCulture);
            }
        }
        
        public static string BuyThisCharacter {
            get {
                return ResourceManager.GetString("BuyThisCharacter", resourceCulture);
            }
        }
        
        public static string can_t_hear_the_sound_try_turning_up_the_system_volume {
            get {
                return ResourceManager.GetString("can_t_hear_the_sound_try_turning_up_the_system_volume", resourceCulture);
            }
        }
        
        public static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        public static string cancel_and_exit {
            get {
                return ResourceManager.GetString("cancel_and_exit", resourceCulture);
            }
        }
        
        public static string cannot_input_when_chatbox_opens {
            get {
                return ResourceManager.GetString("cannot_input_when_chatbox_opens", resourceCulture);
            }
        }
        
        public static string cannot_speak_when_chatbox_opens {
            get {
                return ResourceManager.GetString("cannot_speak_when_chatbox_opens", resourceCulture);
            }
        }
        
        public static string ChallengeMissions {
            get {
                return ResourceManager.GetString("ChallengeMissions", resourceCulture);
            }
        }
        
        public static string ChangeGender {
            get {
                return ResourceManager.GetString("ChangeGender", resourceCulture);
            }
        }
        
        public static string changelog {
            get {
                return ResourceManager.GetString("changelog", resourceCulture);
            }
        }
        
        public static string ChangeTheBoundEmailAddressToTheCurrentEmailAddress {
            get {
                return ResourceManager.GetString("ChangeTheBoundEmailAddressToTheCurrentEmailAddress", resourceCulture);
            }
        }
        
        public static string ChangeTheBoundMobilePhoneNumberToTheCurrentMobilePhoneNumber {
            get {
                return ResourceManager.GetString("ChangeTheBoundMobilePhoneNumberToTheCurrentMobilePhoneNumber", resourceCulture);
            }
        }
        
        public static string ChangeYourPassword {
            get {
                return ResourceManager.GetString("ChangeYourPassword", resourceCulture);
            }
        }
        
        public static string character_square {
            get {
                return ResourceManager.GetString("character_square", resourceCulture);
            }
        }
        
        public static string chat_box {
            get {
                return ResourceManager.GetString("chat_box", resourceCulture);
            }
        }
        
        public static string ChattingConsumesEnergyAndWhenTheEnergyValueReaches_0TheEntireDimensionalHubGoesIntoHibernationAndAllCharactersFallAsleepAndCanNoLongerChat {
            get {
                return ResourceManager.GetString("ChattingConsumesEnergyAndWhenTheEnergyValueReaches_0TheEntireDimensionalHubGoesInto" +
                        "HibernationAndAllCharactersFallAsleepAndCanNoLongerChat", resourceCulture);
            }
        }
        
        public static string check_for_updates {
            get {
                return ResourceManager.GetString("check_for_updates", resourceCulture);
            }
        }
        
        public static string Check_Version {
            get {
                return ResourceManager.GetString("Check_Version", resourceCulture);
            }
        }
        
        public static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", resourceCulture);
            }
        }
        
        public static string CheckItOutNow {
            get {
                return ResourceManager.GetString("CheckItOutNow", resourceCulture);
            }
        }
        
        public static string chinese {
            get {
                return ResourceManager.GetString("chinese", resourceCulture);
            }
        }
        
        public static string chinese_hant {
            get {
                return ResourceManager.GetString("chinese_hant", resourceCulture);
            }
        }
        
        public static string chinese_simplified {
            get {
                return ResourceManager.GetString("chinese_simplified", resourceCulture);
            }
        }
        
        public static string clear_cache {
            get {
                return ResourceManager.GetString("clear_cache", resourceCulture);
            }
        }
        
        public static string ClearOperation {
            get {
                return ResourceManager.GetString("ClearOperation", resourceCulture);
            }
        }
        
        public static string click_mute {
            get {
                return ResourceManager.GetString("click_mute", resourceCulture);
            }
        }
        
        public static string click_on_the_input_box_and_press_the_key_you_want_to_add_or_modify_shortcuts {
            get {
                return ResourceManager.GetString("click_on_the_input_box_and_press_the_key_you_want_to_add_or_modify_shortcuts", resourceCulture);
            }
        }
        
        public static string click_on_the_input_box_and_press_the_key_you_want_to_add_or_modify_shortcuts2 {
            get {
                return ResourceManager.GetString("click_on_the_input_box_and_press_the_key_you_want_to_add_or_modify_shortcuts2", resourceCulture);
            }
        }
        
        public static string click_start_to_recognize_screen_information_only_genshin_famine_inside_information {
            get {
                return ResourceManager.GetString("click_start_to_recognize_screen_information_only_genshin_famine_inside_information", resourceCulture);
            }
        }
        
        public static string click_tab_to_start_talking_to_me_and_click_end_input_again {
            get {
                return ResourceManager.GetString("click_tab_to_start_talking_to_me_and_click_end_input_again", resourceCulture);
            }
        }
        
        public static string click_to_view {
            get {
                return ResourceManager.GetString("click_to_view", resourceCulture);
            }
        }
        
        public static string ClickSendVerificationCodeAndAnSmsWillBeSentToYourLinkedPhone {
            get {
                return ResourceManager.GetString("ClickSendVerificationCodeAndAnSmsWillBeSentToYourLinkedPhone", resourceCulture);
            }
        }
        
        public static string ClickSendVerificationCodeAndTheVerificationCodeWillBeSentToYourBindingEmail {
            get {
                return ResourceManager.GetString("ClickSendVerificationCodeAndTheVerificationCodeWillBeSentToYourBindingEmail", resourceCulture);
            }
        }
        
        public static string ClickToGet {
            get {
                return ResourceManager.GetString("ClickToGet", resourceCulture);
            }
        }
        
        public static string closed_beta {
            get {
                return ResourceManager.GetString("closed_beta", resourceCulture);
            }
        }
        
        public static string CoinCanBeObtainedByCompletingQuests {
            get {
                return ResourceManager.GetString("CoinCanBeObtainedByCompletingQuests", resourceCulture);
            }
        }
        
        public static string CoinIsTheCurrencyInCirculationWithinTheDimensionalHubWhichCanBeUsedToPurchaseEnergyBatteriesFoodAndOtherItemsToRechargeAndIncreaseTheIntimacyOfTheCharacter {
            get {
                return ResourceManager.GetString("CoinIsTheCurrencyInCirculationWithinTheDimensionalHubWhichCanBeUsedToPurchaseEnergyBa" +
                        "tteriesFoodAndOtherItemsToRechargeAndIncreaseTheIntimacyOfTheCharacter", resourceCulture);
            }
        }
        
        public static string CoinPack {
            get {
                return ResourceManager.GetString("CoinPack", resourceCulture);
            }
        }
        
        public static string Coins {
            get {
                return ResourceManager.GetString("Coins", resourceCulture);
            }
        }
        
        public static string collapse1 {
            get {
                return ResourceManager.GetString("collapse1", resourceCulture);
            }
        }
        
        public static string collapse2 {
            get {
                return ResourceManager.GetString("collapse2", resourceCulture);
            }
        }
        
        public static string Comfirm_Your_Password {
            get {
                return ResourceManager.GetString("Comfirm_Your_Password", resourceCulture);
            }
        }
        
        public static string ComicCoinsCanBeObtainedByCompletingTasksOrRecharging {
            get {
                return ResourceManager.GetString("ComicCoinsCanBeObtainedByCompletingTasksOrRecharging", resourceCulture);
            }
        }
        
        public static string ComicCoinsCanBeObtainedByCompletingTasksOrRecharging_H {
            get {
                return ResourceManager.GetString("ComicCoinsCanBeObtainedByCompletingTasksOrRecharging_H", resourceCulture);
            }
        }
        
        public static string CompleteQuestsOrPurchasePassesToEarnComicCoins {
            get {
                return ResourceManager.GetString("CompleteQuestsOrPurchasePassesToEarnComicCoins", resourceCulture);
            }
        }
        
        public static string CompleteQuestsOrPurchasePassesToEarnComicCoins_H {
            get {
                return ResourceManager.GetString("CompleteQuestsOrPurchasePassesToEarnComicCoins_H", resourceCulture);
            }
        }
        
        public static string CompleteQuestsToEarnCompassCoins {
            get {
                return ResourceManager.GetString("CompleteQuestsToEarnCompassCoins", resourceCulture);
            }
        }
        
        public static string Confidential {
            get {
                return ResourceManager.GetString("Confidential", resourceCulture);
            }
        }
        
        public static string ConfirmThePayment {
            get {
                return ResourceManager.GetString("ConfirmThePayment", resourceCulture);
            }
        }
        
        public static string ConfirmYourPurchase {
            get {
                return ResourceManager.GetString("ConfirmYourPurchase", resourceCulture);
            }
        }
        
        public static string CongratulationsOnGettingIt {
            get {
                return ResourceManager.GetString("CongratulationsOnGettingIt", resourceCulture);
            }
        }
        
        public static string constellation {
            get {
                return ResourceManager.GetString("constellation", resourceCulture);
            }
        }
        
        public static string ContectUs {
            get {
                return ResourceManager.GetString("ContectUs", resourceCulture);
            }
        }
        
        public static string ContectUsTitle {
            get {
                return ResourceManager.GetString("ContectUsTitle", resourceCulture);
            }
        }
        
        public static string content_is_generated_by_ai_and_cannot_be_guaranteed_to_be_completely_trustworthy {
            get {
                return ResourceManager.GetString("content_is_generated_by_ai_and_cannot_be_guaranteed_to_be_completely_trustworthy", resourceCulture);
            }
        }
        
        public static string continue_updating {
            get {
                return ResourceManager.GetString("continue_updating", resourceCulture);
            }
        }
        
        public static string control {
            get {
                return ResourceManager.GetString("control", resourceCulture);
            }
        }
        
        public static string conversation_button_settings {
            get {
                return ResourceManager.GetString("conversation_button_settings", resourceCulture);
            }
        }
        
        public static string CopiedSuccessful {
            get {
                return ResourceManager.GetString("CopiedSuccessful", resourceCulture);
            }
        }
        
        public static string copy {
            get {
                return ResourceManager.GetString("copy", resourceCulture);
            }
        }
        
        public static string creation_AT {
            get {
                return ResourceManager.GetString("creation_AT", resourceCulture);
            }
        }
        
        public static string current_team_member {
            get {
                return ResourceManager.GetString("current_team_member", resourceCulture);
            }
        }
        
        public static string currently_the_network_is_not_available_please_check_your_network_settings_prompt_box_left_for_2s_after_disappearing {
            get {
                return ResourceManager.GetString("currently_the_network_is_not_available_please_check_your_network_settings_prompt_box_" +
                        "left_for_2s_after_disappearing", resourceCulture);
            }
        }
        
        public static string currentTeammate {
            get {
                return ResourceManager.GetString("currentTeammate", resourceCulture);
            }
        }
        
        public static string cutout_game_by_input {
            get {
                return ResourceManager.GetString("cutout_game_by_input", resourceCulture);
            }
        }
        
        public static string DailyCheckIn {
            get {
                return ResourceManager.GetString("DailyCheckIn", resourceCulture);
            }
        }
        
        public static string DailyCheckInOrUpgradePassToGetComicCoins {
            get {
                return ResourceManager.GetString("DailyCheckInOrUpgradePassToGetComicCoins", resourceCulture);
            }
        }
        
        public static string DailyMissions {
            get {
                return ResourceManager.GetString("DailyMissions", resourceCulture);
            }
        }
        
        public static string DedicatedToTopUpIssues {
            get {
                return ResourceManager.GetString("DedicatedToTopUpIssues", resourceCulture);
            }
        }
        
        public static string default_state {
            get {
                return ResourceManager.GetString("default_state", resourceCulture);
            }
        }
        
        public static string Deletion {
            get {
                return ResourceManager.GetString("Deletion", resourceCulture);
            }
        }
        
        public static string DeletionAccount {
            get {
                return ResourceManager.GetString("DeletionAccount", resourceCulture);
            }
        }
        
        public static string dialogue {
            get {
                return ResourceManager.GetString("dialogue", resourceCulture);
            }
        }
        
        public static string Diamond {
            get {
                return ResourceManager.GetString("Diamond", resourceCulture);
            }
        }
        
        public static string DiamondsAreTheCommonCurrencyInHeartShadowCityWhichIsMorePreciousAndHasAVarietyOfUses {
            get {
                return ResourceManager.GetString("DiamondsAreTheCommonCurrencyInHeartShadowCityWhichIsMorePreciousAndHasAVarietyOfUse" +
                        "s", resourceCulture);
            }
        }
        
        public static string DiamondsCanBeObtainedByToppingUpAndCampaigns {
            get {
                return ResourceManager.GetString("DiamondsCanBeObtainedByToppingUpAndCampaigns", resourceCulture);
            }
        }
        
        public static string discover_the_new_version {
            get {
                return ResourceManager.GetString("discover_the_new_version", resourceCulture);
            }
        }
        
        public static string Doubi {
            get {
                return ResourceManager.GetString("Doubi", resourceCulture);
            }
        }
        
        public static string BrinoroPlaymates {
            get {
                return ResourceManager.GetString("BrinoroPlaymates", resourceCulture);
            }
        }
        
        public static string DouV {
            get {
                return ResourceManager.GetString("DouV", resourceCulture);
            }
        }
        
        public static string download_failed {
            get {
                return ResourceManager.GetString("download_failed", resourceCulture);
            }
        }
        
        public static string download_failed_please_check_your_network_connection_and_try_again {
            get {
                return ResourceManager.GetString("download_failed_please_check_your_network_connection_and_try_again", resourceCulture);
            }
        }
        
        public static string DownloadTheApp {
            get {
                return ResourceManager.GetString("DownloadTheApp", resourceCulture);
            }
        }
        
        public static string DragAndDropFilesHere {
            get {
                return ResourceManager.GetString("DragAndDropFilesHere", resourceCulture);
            }
        }
        
        public static string EarnANewMedal {
            get {
                return ResourceManager.GetString("EarnANewMedal", resourceCulture);
            }
        }
        
        public static string Electricity {
            get {
                return ResourceManager.GetString("Electricity", resourceCulture);
            }
        }
        
        public static string EmailInputPrompt {
            get {
                return ResourceManager.GetString("EmailInputPrompt", resourceCulture);
            }
        }
        
        public static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        public static string Enter_a_Valid_Email {
            get {
                return ResourceManager.GetString("Enter_a_Valid_Email", resourceCulture);
            }
        }
        
        public static string Enter_a_Valid_Invitation_Code {
            get {
                return ResourceManager.GetString("Enter_a_Valid_Invitation_Code", resourceCulture);
            }
        }
        
        public static string Enter_a_Valid_Phone_Number {
            get {
                return ResourceManager.GetString("Enter_a_Valid_Phone_Number", resourceCulture);
            }
        }
        
        public static string Enter_a_Valid_Username {
            get {
                return ResourceManager.GetString("Enter_a_Valid_Username", resourceCulture);
            }
        }
        
        public static string Enter_Character_Square {
            get {
                return ResourceManager.GetString("Enter_Character_Square", resourceCulture);
            }
        }
        
        public static string enter_the_end_of_the_animation {
            get {
                return ResourceManager.GetString("enter_the_end_of_the_animation", resourceCulture);
            }
        }
        
        public static string EnterTheEmailVerificationCode {
            get {
                return ResourceManager.GetString("EnterTheEmailVerificationCode", resourceCulture);
            }
        }
        
        public static string EnterTheVerificationCodeOnYourPhone {
            get {
                return ResourceManager.GetString("EnterTheVerificationCodeOnYourPhone", resourceCulture);
            }
        }
        
        public static string EventDetails {
            get {
                return ResourceManager.GetString("EventDetails", resourceCulture);
            }
        }
        
        public static string exceptions_that_are_caught_and_presented_to_the_user_ {
            get {
                return ResourceManager.GetString("exceptions_that_are_caught_and_presented_to_the_user:", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string exit_the_program {
            get {
                return ResourceManager.GetString("exit_the_program", resourceCulture);
            }
        }
        
        public static string failed_to_download_role_resource {
            get {
                return ResourceManager.GetString("failed_to_download_role_resource", resourceCulture);
            }
        }
        
        public static string failed_to_download_the_installation_package {
            get {
                return ResourceManager.GetString("failed_to_download_the_installation_package", resourceCulture);
            }
        }
        
        public static string failed_to_get_boot_settings {
            get {
                return ResourceManager.GetString("failed_to_get_boot_settings", resourceCulture);
            }
        }
        
        public static string failed_to_get_user_information {
            get {
                return ResourceManager.GetString("failed_to_get_user_information", resourceCulture);
            }
        }
        
        public static string failed_to_update_ai_output_language_device {
            get {
                return ResourceManager.GetString("failed_to_update_ai_output_language_device", resourceCulture);
            }
        }
        
        public static string FailedToRebind {
            get {
                return ResourceManager.GetString("FailedToRebind", resourceCulture);
            }
        }
        
        public static string FailedToSetDateOfBirth {
            get {
                return ResourceManager.GetString("FailedToSetDateOfBirth", resourceCulture);
            }
        }
        
        public static string FailedToSetUserGender {
            get {
                return ResourceManager.GetString("FailedToSetUserGender", resourceCulture);
            }
        }
        
        public static string FailedToSetUsername {
            get {
                return ResourceManager.GetString("FailedToSetUsername", resourceCulture);
            }
        }
        
        public static string FAQContents {
            get {
                return ResourceManager.GetString("FAQContents", resourceCulture);
            }
        }
        
        public static string favorite_food {
            get {
                return ResourceManager.GetString("favorite_food", resourceCulture);
            }
        }
        
        public static string Feed_1OneConversation_1Touch_1SingleDayLimit_10CompleteTasksSeveral {
            get {
                return ResourceManager.GetString("Feed_1OneConversation_1Touch_1SingleDayLimit_10CompleteTasksSeveral", resourceCulture);
            }
        }
        
        public static string feedback {
            get {
                return ResourceManager.GetString("feedback", resourceCulture);
            }
        }
        
        public static string FeedBackLink_D {
            get {
                return ResourceManager.GetString("FeedBackLink_D", resourceCulture);
            }
        }
        
        public static string FeedBackLink_H {
            get {
                return ResourceManager.GetString("FeedBackLink_H", resourceCulture);
            }
        }
        
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        public static string FollowUs {
            get {
                return ResourceManager.GetString("FollowUs", resourceCulture);
            }
        }
        
        public static string ForgotPassword {
            get {
                return ResourceManager.GetString("ForgotPassword", resourceCulture);
            }
        }
        
        public static string from {
            get {
                return ResourceManager.GetString("from", resourceCulture);
            }
        }
        
        public static string function_building {
            get {
                return ResourceManager.GetString("function_building", resourceCulture);
            }
        }
        
        public static string game_assistant {
            get {
                return ResourceManager.GetString("game_assistant", resourceCulture);
            }
        }
        
        public static string game_assistant_desc {
            get {
                return ResourceManager.GetString("game_assistant_desc", resourceCulture);
            }
        }
        
        public static string game_assistant_drag_tip {
            get {
                return ResourceManager.GetString("game_assistant_drag_tip", resourceCulture);
            }
        }
        
        public static string gameActiveDialogue {
            get {
                return ResourceManager.GetString("gameActiveDialogue", resourceCulture);
            }
        }
        
        public static string gender {
            get {
                return ResourceManager.GetString("gender", resourceCulture);
            }
        }
        
        public static string general {
            get {
                return ResourceManager.GetString("general", resourceCulture);
            }
        }
        
        public static string genshinMapItemSearchHint {
            get {
                return ResourceManager.GetString("genshinMapItemSearchHint", resourceCulture);
            }
        }
        
        public static string get_on_screen_game_information {
            get {
                return ResourceManager.GetString("get_on_screen_game_information", resourceCulture);
            }
        }
        
        public static string GetRewardToEmailSee {
            get {
                return ResourceManager.GetString("GetRewardToEmailSee", resourceCulture);
            }
        }
        
        public static string GiftPack {
            get {
                return ResourceManager.GetString("GiftPack", resourceCulture);
            }
        }
        
        public static string GoTask {
            get {
                return ResourceManager.GetString("GoTask", resourceCulture);
            }
        }
        
        public static string goto_steam_to_update {
            get {
                return ResourceManager.GetString("goto_steam_to_update", resourceCulture);
            }
        }
        
        public static string GOTopup {
            get {
                return ResourceManager.GetString("GOTopup", resourceCulture);
            }
        }
        
        public static string GoToTheAppToClaimAdditionalRewards {
            get {
                return ResourceManager.GetString("GoToTheAppToClaimAdditionalRewards", resourceCulture);
            }
        }
        
        public static string Guide_Picture {
            get {
                return ResourceManager.GetString("Guide_Picture", resourceCulture);
            }
        }
        
        public static string Guide_Picture_Txj {
            get {
                return ResourceManager.GetString("Guide_Picture_Txj", resourceCulture);
            }
        }
        
        public static string HakkoPlus {
            get {
                return ResourceManager.GetString("HakkoPlus", resourceCulture);
            }
        }
        
        public static string HeadFor {
            get {
                return ResourceManager.GetString("HeadFor", resourceCulture);
            }
        }
        
        public static string height_weight {
            get {
                return ResourceManager.GetString("height_weight", resourceCulture);
            }
        }
        
        public static string HelpAndCustomerService {
            get {
                return ResourceManager.GetString("HelpAndCustomerService", resourceCulture);
            }
        }
        
        public static string HereSHowYouCanDoSecurityVerification {
            get {
                return ResourceManager.GetString("HereSHowYouCanDoSecurityVerification", resourceCulture);
            }
        }
        
        public static string high {
            get {
                return ResourceManager.GetString("high", resourceCulture);
            }
        }
        
        public static string hobbies {
            get {
                return ResourceManager.GetString("hobbies", resourceCulture);
            }
        }
        
        public static string HowCanIIncreaseIntimacy {
            get {
                return ResourceManager.GetString("HowCanIIncreaseIntimacy", resourceCulture);
            }
        }
        
        public static string HowDoIGetDiamonds {
            get {
                return ResourceManager.GetString("HowDoIGetDiamonds", resourceCulture);
            }
        }
        
        public static string HowDoIIncreaseTheBatteryValue {
            get {
                return ResourceManager.GetString("HowDoIIncreaseTheBatteryValue", resourceCulture);
            }
        }
        
        public static string HowToGetComicCoins {
            get {
                return ResourceManager.GetString("HowToGetComicCoins", resourceCulture);
            }
        }
        
        public static string HowToIncreaseComicCoins {
            get {
                return ResourceManager.GetString("HowToIncreaseComicCoins", resourceCulture);
            }
        }
        
        public static string i_know {
            get {
                return ResourceManager.GetString("i_know", resourceCulture);
            }
        }
        
        public static string if_you_encounter_problems_with_the_update {
            get {
                return ResourceManager.GetString("if_you_encounter_problems_with_the_update", resourceCulture);
            }
        }
        
        public static string impressions_of_others {
            get {
                return ResourceManager.GetString("impressions_of_others", resourceCulture);
            }
        }
        
        public static string in_use {
            get {
                return ResourceManager.GetString("in_use", resourceCulture);
            }
        }
        
        public static string InnerOSSwitch {
            get {
                return ResourceManager.GetString("InnerOSSwitch", resourceCulture);
            }
        }
        
        public static string input_device {
            get {
                return ResourceManager.GetString("input_device", resourceCulture);
            }
        }
        
        public static string Input4_6DigitsPureNumber {
            get {
                return ResourceManager.GetString("Input4_6DigitsPureNumber", resourceCulture);
            }
        }
        
        public static string InputRealPhone {
            get {
                return ResourceManager.GetString("InputRealPhone", resourceCulture);
            }
        }
        
        public static string Inputting {
            get {
                return ResourceManager.GetString("Inputting", resourceCulture);
            }
        }
        
        public static string InstallationLocation {
            get {
                return ResourceManager.GetString("InstallationLocation", resourceCulture);
            }
        }
        
        public static string InternalEmail {
            get {
                return ResourceManager.GetString("InternalEmail", resourceCulture);
            }
        }
        
        public static string interrupt_the_conversation_settings {
            get {
                return ResourceManager.GetString("interrupt_the_conversation_settings", resourceCulture);
            }
        }
        
        public static string interstellar_age {
            get {
                return ResourceManager.GetString("interstellar_age", resourceCulture);
            }
        }
        
        public static string Intimacy {
            get {
                return ResourceManager.GetString("Intimacy", resourceCulture);
            }
        }
        
        public static string IntimacyHierarchyDescription {
            get {
                return ResourceManager.GetString("IntimacyHierarchyDescription", resourceCulture);
            }
        }
        
        public static string IntimacyReflectsHowCloseYouAreToYourCharacterWithHigherLevelsGettingMoreIntimate {
            get {
                return ResourceManager.GetString("IntimacyReflectsHowCloseYouAreToYourCharacterWithHigherLevelsGettingMoreIntimate", resourceCulture);
            }
        }
        
        public static string Invitation_Code {
            get {
                return ResourceManager.GetString("Invitation_Code", resourceCulture);
            }
        }
        
        public static string invitationCodePrompt {
            get {
                return ResourceManager.GetString("invitationCodePrompt", resourceCulture);
            }
        }
        
        public static string IP_chart {
            get {
                return ResourceManager.GetString("IP_chart", resourceCulture);
            }
        }
        
        public static string is_the_latest_version {
            get {
                return ResourceManager.GetString("is_the_latest_version", resourceCulture);
            }
        }
        
        public static string it_is_currently_the_latest_version {
            get {
                return ResourceManager.GetString("it_is_currently_the_latest_version", resourceCulture);
            }
        }
        
        public static string it_is_the_latest_version {
            get {
                return ResourceManager.GetString("it_is_the_latest_version", resourceCulture);
            }
        }
        
        public static string japanese {
            get {
                return ResourceManager.GetString("japanese", resourceCulture);
            }
        }
        
        public static string japanese_word {
            get {
                return ResourceManager.GetString("japanese_word", resourceCulture);
            }
        }
        
        public static string knapsack {
            get {
                return ResourceManager.GetString("knapsack", resourceCulture);
            }
        }
        
        public static string language {
            get {
                return ResourceManager.GetString("language", resourceCulture);
            }
        }
        
        public static string language_interface_settings {
            get {
                return ResourceManager.GetString("language_interface_settings", resourceCulture);
            }
        }
        
        public static string large {
            get {
                return ResourceManager.GetString("large", resourceCulture);
            }
        }
        
        public static string Length_6_18_Digit_LettersOrNumbersOrSymbols_need_two {
            get {
                return ResourceManager.GetString("Length_6_18_Digit_LettersOrNumbersOrSymbols_need_two", resourceCulture);
            }
        }
        
        public static string Length_6To18_Digit_LettersOrNumbersOrSymbols {
            get {
                return ResourceManager.GetString("Length_6To18_Digit_LettersOrNumbersOrSymbols", resourceCulture);
            }
        }
        
        public static string let_me_think {
            get {
                return ResourceManager.GetString("let_me_think", resourceCulture);
            }
        }
        
        public static string let_me_think_1 {
            get {
                return ResourceManager.GetString("let_me_think_1", resourceCulture);
            }
        }
        
        public static string let_me_think_2 {
            get {
                return ResourceManager.GetString("let_me_think_2", resourceCulture);
            }
        }
        
        public static string LimitedTimeSale {
            get {
                return ResourceManager.GetString("LimitedTimeSale", resourceCulture);
            }
        }
        
        public static string LimitPayText {
            get {
                return ResourceManager.GetString("LimitPayText", resourceCulture);
            }
        }
        
        public static string load_failed {
            get {
                return ResourceManager.GetString("load_failed", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string LocalTimeIncorrect {
            get {
                return ResourceManager.GetString("LocalTimeIncorrect", resourceCulture);
            }
        }
        
        public static string loudspeaker {
            get {
                return ResourceManager.GetString("loudspeaker", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string LZDialogMessageTitle {
            get {
                return ResourceManager.GetString("LZDialogMessageTitle", resourceCulture);
            }
        }
        
        public static string Mail_Address {
            get {
                return ResourceManager.GetString("Mail_Address", resourceCulture);
            }
        }
        
        public static string mailbox {
            get {
                return ResourceManager.GetString("mailbox", resourceCulture);
            }
        }
        
        public static string Male {
            get {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }
        
        public static string MarketplacePurchases {
            get {
                return ResourceManager.GetString("MarketplacePurchases", resourceCulture);
            }
        }
        
        public static string maxmum_input_limit_for_512_characters {
            get {
                return ResourceManager.GetString("maxmum_input_limit_for_512_characters", resourceCulture);
            }
        }
        
        public static string medium {
            get {
                return ResourceManager.GetString("medium", resourceCulture);
            }
        }
        
        public static string microphone_array {
            get {
                return ResourceManager.GetString("microphone_array", resourceCulture);
            }
        }
        
        public static string Microphone_Check {
            get {
                return ResourceManager.GetString("Microphone_Check", resourceCulture);
            }
        }
        
        public static string Microphone_Privacy_Set {
            get {
                return ResourceManager.GetString("Microphone_Privacy_Set", resourceCulture);
            }
        }
        
        public static string MinGameAssistantDesc {
            get {
                return ResourceManager.GetString("MinGameAssistantDesc", resourceCulture);
            }
        }
        
        public static string MinGameAssistantTip {
            get {
                return ResourceManager.GetString("MinGameAssistantTip", resourceCulture);
            }
        }
        
        public static string MinGameAssistantTitle {
            get {
                return ResourceManager.GetString("MinGameAssistantTitle", resourceCulture);
            }
        }
        
        public static string mistake {
            get {
                return ResourceManager.GetString("mistake", resourceCulture);
            }
        }
        
        public static string mobile_phone_number {
            get {
                return ResourceManager.GetString("mobile_phone_number", resourceCulture);
            }
        }
        
        public static string moderate {
            get {
                return ResourceManager.GetString("moderate", resourceCulture);
            }
        }
        
        public static string modify_audio_device {
            get {
                return ResourceManager.GetString("modify_audio_device", resourceCulture);
            }
        }
        
        public static string ModifyBirthdays {
            get {
                return ResourceManager.GetString("ModifyBirthdays", resourceCulture);
            }
        }
        
        public static string ModifyTheEmail {
            get {
                return ResourceManager.GetString("ModifyTheEmail", resourceCulture);
            }
        }
        
        public static string ModifyTheMobilePhoneNumber {
            get {
                return ResourceManager.GetString("ModifyTheMobilePhoneNumber", resourceCulture);
            }
        }
        
        public static string ModifyTheUsername {
            get {
                return ResourceManager.GetString("ModifyTheUsername", resourceCulture);
            }
        }
        
        public static string Must_Be_Adult {
            get {
                return ResourceManager.GetString("Must_Be_Adult", resourceCulture);
            }
        }
        
        public static string name {
            get {
                return ResourceManager.GetString("name", resourceCulture);
            }
        }
        
        public static string nationality {
            get {
                return ResourceManager.GetString("nationality", resourceCulture);
            }
        }
        
        public static string navigation_notification {
            get {
                return ResourceManager.GetString("navigation_notification", resourceCulture);
            }
        }
        
        public static string new_version_found_update_recommended {
            get {
                return ResourceManager.GetString("new_version_found_update_recommended", resourceCulture);
            }
        }
        
        public static string NewUserGuide {
            get {
                return ResourceManager.GetString("NewUserGuide", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string nickname {
            get {
                return ResourceManager.GetString("nickname", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string no_network {
            get {
                return ResourceManager.GetString("no_network", resourceCulture);
            }
        }
        
        public static string NoInvitationCode {
            get {
                return ResourceManager.GetString("NoInvitationCode", resourceCulture);
            }
        }
        
        public static string NoPackageWasFound {
            get {
                return ResourceManager.GetString("NoPackageWasFound", resourceCulture);
            }
        }
        
        public static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        public static string NumberOrUsername {
            get {
                return ResourceManager.GetString("NumberOrUsername", resourceCulture);
            }
        }
        
        public static string official {
            get {
                return ResourceManager.GetString("official", resourceCulture);
            }
        }
        
        public static string OfficialForum {
            get {
                return ResourceManager.GetString("OfficialForum", resourceCulture);
            }
        }
        
        public static string openedReportNearbyChestsAndGeoculiGuide {
            get {
                return ResourceManager.GetString("openedReportNearbyChestsAndGeoculiGuide", resourceCulture);
            }
        }
        
        public static string OpenWeChatAndScan {
            get {
                return ResourceManager.GetString("OpenWeChatAndScan", resourceCulture);
            }
        }
        
        public static string OrderFailed {
            get {
                return ResourceManager.GetString("OrderFailed", resourceCulture);
            }
        }
        
        public static string OriginalAccount {
            get {
                return ResourceManager.GetString("OriginalAccount", resourceCulture);
            }
        }
        
        public static string OriginalEmailAddress {
            get {
                return ResourceManager.GetString("OriginalEmailAddress", resourceCulture);
            }
        }
        
        public static string OriginalPhoneNumber {
            get {
                return ResourceManager.GetString("OriginalPhoneNumber", resourceCulture);
            }
        }
        
        public static string OtherWaysToLogIn {
            get {
                return ResourceManager.GetString("OtherWaysToLogIn", resourceCulture);
            }
        }
        
        public static string output_device {
            get {
                return ResourceManager.GetString("output_device", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string periodic {
            get {
                return ResourceManager.GetString("periodic", resourceCulture);
            }
        }
        
        public static string personal_data {
            get {
                return ResourceManager.GetString("personal_data", resourceCulture);
            }
        }
        
        public static string Phone_Number {
            get {
                return ResourceManager.GetString("Phone_Number", resourceCulture);
            }
        }
        
        public static string Phone_NumberOrUsername {
            get {
                return ResourceManager.GetString("Phone_NumberOrUsername", resourceCulture);
            }
        }
        
        public static string play_along {
            get {
                return ResourceManager.GetString("play_along", resourceCulture);
            }
        }
        
        public static string play_into_the_animation {
            get {
                return ResourceManager.GetString("play_into_the_animation", resourceCulture);
            }
        }
        
        public static string Please_Confirm_Your_Password {
            get {
                return ResourceManager.GetString("Please_Confirm_Your_Password", resourceCulture);
            }
        }
        
        public static string please_do_not_press_and_hold_the_shortcut_key_it_will_trigger_the_recording_frequently {
            get {
                return ResourceManager.GetString("please_do_not_press_and_hold_the_shortcut_key_it_will_trigger_the_recording_frequently" +
                        "", resourceCulture);
            }
        }
        
        public static string Please_Enter_Account {
            get {
                return ResourceManager.GetString("Please_Enter_Account", resourceCulture);
            }
        }
        
        public static string Please_Enter_Password {
            get {
                return ResourceManager.GetString("Please_Enter_Password", resourceCulture);
            }
        }
        
        public static string Please_Enter_Phone_Number {
            get {
                return ResourceManager.GetString("Please_Enter_Phone_Number", resourceCulture);
            }
        }
        
        public static string please_enter_text {
            get {
                return ResourceManager.GetString("please_enter_text", resourceCulture);
            }
        }
        
        public static string Please_Enter_Verification_Code {
            get {
                return ResourceManager.GetString("Please_Enter_Verification_Code", resourceCulture);
            }
        }
        
        public static string Please_Enter_Your_Email_Address {
            get {
                return ResourceManager.GetString("Please_Enter_Your_Email_Address", resourceCulture);
            }
        }
        
        public static string Please_Enter_Your_Password {
            get {
                return ResourceManager.GetString("Please_Enter_Your_Password", resourceCulture);
            }
        }
        
        public static string Please_Enter_Your_Phone_Number {
            get {
                return ResourceManager.GetString("Please_Enter_Your_Phone_Number", resourceCulture);
            }
        }
        
        public static string Please_Enter_Your_Varification_Code {
            get {
                return ResourceManager.GetString("Please_Enter_Your_Varification_Code", resourceCulture);
            }
        }
        
        public static string Please_kindly_leave_your_feedback_and_suggestions {
            get {
                return ResourceManager.GetString("Please_kindly_leave_your_feedback_and_suggestions", resourceCulture);
            }
        }
        
        public static string Please_Read_Our_Terms {
            get {
                return ResourceManager.GetString("Please_Read_Our_Terms", resourceCulture);
            }
        }
        
        public static string Please_wait_for_Avatars_to_be_loaded {
            get {
                return ResourceManager.GetString("Please_wait_for_Avatars_to_be_loaded", resourceCulture);
            }
        }
        
        public static string PleaseConfirmTheNewPasswordAgain {
            get {
                return ResourceManager.GetString("PleaseConfirmTheNewPasswordAgain", resourceCulture);
            }
        }
        
        public static string PleaseConfirmYourPasswordAgain {
            get {
                return ResourceManager.GetString("PleaseConfirmYourPasswordAgain", resourceCulture);
            }
        }
        
        public static string PleaseConfirmYourPrivacyPasswordAgain {
            get {
                return ResourceManager.GetString("PleaseConfirmYourPrivacyPasswordAgain", resourceCulture);
            }
        }
        
        public static string PleaseEnterANewEmailAddress {
            get {
                return ResourceManager.GetString("PleaseEnterANewEmailAddress", resourceCulture);
            }
        }
        
        public static string PleaseEnterANewMobilePhoneNumber {
            get {
                return ResourceManager.GetString("PleaseEnterANewMobilePhoneNumber", resourceCulture);
            }
        }
        
        public static string PleaseEnterANewPassword {
            get {
                return ResourceManager.GetString("PleaseEnterANewPassword", resourceCulture);
            }
        }
        
        public static string PleaseEnterANewUsername {
            get {
                return ResourceManager.GetString("PleaseEnterANewUsername", resourceCulture);
            }
        }
        
        public static string PleaseEnterAStartupFileOrGameShortcut {
            get {
                return ResourceManager.GetString("PleaseEnterAStartupFileOrGameShortcut", resourceCulture);
            }
        }
        
        public static string PleaseEnterTheCorrectDateOfBirth {
            get {
                return ResourceManager.GetString("PleaseEnterTheCorrectDateOfBirth", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourDateOfBirth {
            get {
                return ResourceManager.GetString("PleaseEnterYourDateOfBirth", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourLoginPassword {
            get {
                return ResourceManager.GetString("PleaseEnterYourLoginPassword", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourMobilePhoneNumber {
            get {
                return ResourceManager.GetString("PleaseEnterYourMobilePhoneNumber", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourOriginalPassword {
            get {
                return ResourceManager.GetString("PleaseEnterYourOriginalPassword", resourceCulture);
            }
        }
        
        public static string PleaseEnterYourPrivacyPassword {
            get {
                return ResourceManager.GetString("PleaseEnterYourPrivacyPassword", resourceCulture);
            }
        }
        
        public static string PleaseSelectYourDateOfBirth {
            get {
                return ResourceManager.GetString("PleaseSelectYourDateOfBirth", resourceCulture);
            }
        }
        
        public static string PleaseSelectYourGender {
            get {
                return ResourceManager.GetString("PleaseSelectYourGender", resourceCulture);
            }
        }
        
        public static string PleaseSetAMobilePhoneNumberEmailAddressOrPassword {
            get {
                return ResourceManager.GetString("PleaseSetAMobilePhoneNumberEmailAddressOrPassword", resourceCulture);
            }
        }
        
        public static string PleaseUse {
            get {
                return ResourceManager.GetString("PleaseUse", resourceCulture);
            }
        }
        
        public static string PleaseUse2 {
            get {
                return ResourceManager.GetString("PleaseUse2", resourceCulture);
            }
        }
        
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        public static string privacy {
            get {
                return ResourceManager.GetString("privacy", resourceCulture);
            }
        }
        
        public static string Privacy_Policies {
            get {
                return ResourceManager.GetString("Privacy_Policies", resourceCulture);
            }
        }
        
        public static string privacy_policy {
            get {
                return ResourceManager.GetString("privacy_policy", resourceCulture);
            }
        }
        
        public static string PrivacyMode {
            get {
                return ResourceManager.GetString("PrivacyMode", resourceCulture);
            }
        }
        
        public static string PrivacyModeIsOn {
            get {
                return ResourceManager.GetString("PrivacyModeIsOn", resourceCulture);
            }
        }
        
        public static string PrivacyModeIsTurnedOff {
            get {
                return ResourceManager.GetString("PrivacyModeIsTurnedOff", resourceCulture);
            }
        }
        
        public static string PrivacyModeTitle {
            get {
                return ResourceManager.GetString("PrivacyModeTitle", resourceCulture);
            }
        }
        
        public static string PrivacyPasswords {
            get {
                return ResourceManager.GetString("PrivacyPasswords", resourceCulture);
            }
        }
        
        public static string PrivacypolicyLink_D {
            get {
                return ResourceManager.GetString("PrivacypolicyLink_D", resourceCulture);
            }
        }
        
        public static string PrivacypolicyLink_H {
            get {
                return ResourceManager.GetString("PrivacypolicyLink_H", resourceCulture);
            }
        }
        
        public static string PrivacypolicyLink_TXMascot {
            get {
                return ResourceManager.GetString("PrivacypolicyLink_TXMascot", resourceCulture);
            }
        }
        
        public static string problem_feedback {
            get {
                return ResourceManager.GetString("problem_feedback", resourceCulture);
            }
        }
        
        public static string Prompt_information {
            get {
                return ResourceManager.GetString("Prompt_information", resourceCulture);
            }
        }
        
        public static string Prop {
            get {
                return ResourceManager.GetString("Prop", resourceCulture);
            }
        }
        
        public static string PrpListTitlePic {
            get {
                return ResourceManager.GetString("PrpListTitlePic", resourceCulture);
            }
        }
        
        public static string PublicityChannels {
            get {
                return ResourceManager.GetString("PublicityChannels", resourceCulture);
            }
        }
        
        public static string pull_audio_failed {
            get {
                return ResourceManager.GetString("pull_audio_failed", resourceCulture);
            }
        }
        
        public static string Purchase {
            get {
                return ResourceManager.GetString("Purchase", resourceCulture);
            }
        }
        
        public static string PurchaseGiftPacksInTheMallToGetComicCoins {
            get {
                return ResourceManager.GetString("PurchaseGiftPacksInTheMallToGetComicCoins", resourceCulture);
            }
        }
        
        public static string Put_the_teammember_topmost {
            get {
                return ResourceManager.GetString("Put_the_teammember_topmost", resourceCulture);
            }
        }
        
        public static string Put_the_teammember_topmost_desc {
            get {
                return ResourceManager.GetString("Put_the_teammember_topmost_desc", resourceCulture);
            }
        }
        
        public static string QQ {
            get {
                return ResourceManager.GetString("QQ", resourceCulture);
            }
        }
        
        public static string QQGroup {
            get {
                return ResourceManager.GetString("QQGroup", resourceCulture);
            }
        }
        
        public static string QQGroupTitle {
            get {
                return ResourceManager.GetString("QQGroupTitle", resourceCulture);
            }
        }
        
        public static string QQLogin {
            get {
                return ResourceManager.GetString("QQLogin", resourceCulture);
            }
        }
        
        public static string rapid_install {
            get {
                return ResourceManager.GetString("rapid_install", resourceCulture);
            }
        }
        
        public static string re_establish_the_connection {
            get {
                return ResourceManager.GetString("re_establish_the_connection", resourceCulture);
            }
        }
        
        public static string Read_and_Agreed_to_Terms_of {
            get {
                return ResourceManager.GetString("Read_and_Agreed_to_Terms_of", resourceCulture);
            }
        }
        
        public static string Receive {
            get {
                return ResourceManager.GetString("Receive", resourceCulture);
            }
        }
        
        public static string ReceiveOver {
            get {
                return ResourceManager.GetString("ReceiveOver", resourceCulture);
            }
        }
        
        public static string RecomposeInfo {
            get {
                return ResourceManager.GetString("RecomposeInfo", resourceCulture);
            }
        }
        
        public static string Reconfirm_Your_Password {
            get {
                return ResourceManager.GetString("Reconfirm_Your_Password", resourceCulture);
            }
        }
        
        public static string reconnect {
            get {
                return ResourceManager.GetString("reconnect", resourceCulture);
            }
        }
        
        public static string Record_Failed {
            get {
                return ResourceManager.GetString("Record_Failed", resourceCulture);
            }
        }
        
        public static string redeem_now {
            get {
                return ResourceManager.GetString("redeem_now", resourceCulture);
            }
        }
        
        public static string redemption_center {
            get {
                return ResourceManager.GetString("redemption_center", resourceCulture);
            }
        }
        
        public static string redemption_code {
            get {
                return ResourceManager.GetString("redemption_code", resourceCulture);
            }
        }
        
        public static string redemption_input_watermark {
            get {
                return ResourceManager.GetString("redemption_input_watermark", resourceCulture);
            }
        }
        
        public static string redemption_rules {
            get {
                return ResourceManager.GetString("redemption_rules", resourceCulture);
            }
        }
        
        public static string redemption_rules_desc_D {
            get {
                return ResourceManager.GetString("redemption_rules_desc_D", resourceCulture);
            }
        }
        
        public static string redemption_rules_desc_H {
            get {
                return ResourceManager.GetString("redemption_rules_desc_H", resourceCulture);
            }
        }
        
        public static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        public static string Register_Info {
            get {
                return ResourceManager.GetString("Register_Info", resourceCulture);
            }
        }
        
        public static string Remember_me {
            get {
                return ResourceManager.GetString("Remember_me", resourceCulture);
            }
        }
        
        public static string Resend {
            get {
                return ResourceManager.GetString("Resend", resourceCulture);
            }
        }
        
        public static string response_failed {
            get {
                return ResourceManager.GetString("response_failed", resourceCulture);
            }
        }
        
        public static string response_is_empty {
            get {
                return ResourceManager.GetString("response_is_empty", resourceCulture);
            }
        }
        
        public static string retry {
            get {
                return ResourceManager.GetString("retry", resourceCulture);
            }
        }
        
        public static string role {
            get {
                return ResourceManager.GetString("role", resourceCulture);
            }
        }
        
        public static string SaveAndLaunch {
            get {
                return ResourceManager.GetString("SaveAndLaunch", resourceCulture);
            }
        }
        
        public static string SaveInfo {
            get {
                return ResourceManager.GetString("SaveInfo", resourceCulture);
            }
        }
        
        public static string ScanTheQrCodeToDownloadTheMobileApp {
            get {
                return ResourceManager.GetString("ScanTheQrCodeToDownloadTheMobileApp", resourceCulture);
            }
        }
        
        public static string ScanTheQrCodeToLogIn {
            get {
                return ResourceManager.GetString("ScanTheQrCodeToLogIn", resourceCulture);
            }
        }
        
        public static string ScanTheQrCodeToVerify {
            get {
                return ResourceManager.GetString("ScanTheQrCodeToVerify", resourceCulture);
            }
        }
        
        public static string screen_recording_switch {
            get {
                return ResourceManager.GetString("screen_recording_switch", resourceCulture);
            }
        }
        
        public static string SecurityVerification {
            get {
                return ResourceManager.GetString("SecurityVerification", resourceCulture);
            }
        }
        
        public static string SelectYourDesktopShortcutOrGameLaunchFile {
            get {
                return ResourceManager.GetString("SelectYourDesktopShortcutOrGameLaunchFile", resourceCulture);
            }
        }
        
        public static string send_failed {
            get {
                return ResourceManager.GetString("send_failed", resourceCulture);
            }
        }
        
        public static string send_messages_constantly {
            get {
                return ResourceManager.GetString("send_messages_constantly", resourceCulture);
            }
        }
        
        public static string Send_Verification_Code {
            get {
                return ResourceManager.GetString("Send_Verification_Code", resourceCulture);
            }
        }
        
        public static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        public static string service_agreement {
            get {
                return ResourceManager.GetString("service_agreement", resourceCulture);
            }
        }
        
        public static string ServiceagreementLink_D {
            get {
                return ResourceManager.GetString("ServiceagreementLink_D", resourceCulture);
            }
        }
        
        public static string ServiceagreementLink_H {
            get {
                return ResourceManager.GetString("ServiceagreementLink_H", resourceCulture);
            }
        }
        
        public static string ServiceagreementLink_TXMascot {
            get {
                return ResourceManager.GetString("ServiceagreementLink_TXMascot", resourceCulture);
            }
        }
        
        public static string set_character_size_development {
            get {
                return ResourceManager.GetString("set_character_size_development", resourceCulture);
            }
        }
        
        public static string set_shortcut_keys {
            get {
                return ResourceManager.GetString("set_shortcut_keys", resourceCulture);
            }
        }
        
        public static string set_up {
            get {
                return ResourceManager.GetString("set_up", resourceCulture);
            }
        }
        
        public static string SetABirthday {
            get {
                return ResourceManager.GetString("SetABirthday", resourceCulture);
            }
        }
        
        public static string SetAPassword {
            get {
                return ResourceManager.GetString("SetAPassword", resourceCulture);
            }
        }
        
        public static string SetAPrivacyPassword {
            get {
                return ResourceManager.GetString("SetAPrivacyPassword", resourceCulture);
            }
        }
        
        public static string SetPhone {
            get {
                return ResourceManager.GetString("SetPhone", resourceCulture);
            }
        }
        
        public static string sets_the_audio_output_device_number {
            get {
                return ResourceManager.GetString("sets_the_audio_output_device_number", resourceCulture);
            }
        }
        
        public static string SetTheGender {
            get {
                return ResourceManager.GetString("SetTheGender", resourceCulture);
            }
        }
        
        public static string SettingInfo {
            get {
                return ResourceManager.GetString("SettingInfo", resourceCulture);
            }
        }
        
        public static string setup_failed {
            get {
                return ResourceManager.GetString("setup_failed", resourceCulture);
            }
        }
        
        public static string setup_failed_to_start_boot {
            get {
                return ResourceManager.GetString("setup_failed_to_start_boot", resourceCulture);
            }
        }
        
        public static string SetUpAMailbox {
            get {
                return ResourceManager.GetString("SetUpAMailbox", resourceCulture);
            }
        }
        
        public static string SetUpAProfile {
            get {
                return ResourceManager.GetString("SetUpAProfile", resourceCulture);
            }
        }
        
        public static string Shop {
            get {
                return ResourceManager.GetString("Shop", resourceCulture);
            }
        }
        
        public static string shortcut_key_blocking_fails {
            get {
                return ResourceManager.GetString("shortcut_key_blocking_fails", resourceCulture);
            }
        }
        
        public static string shortcut_key_registration_failed_please_reset_the_shortcut_key {
            get {
                return ResourceManager.GetString("shortcut_key_registration_failed_please_reset_the_shortcut_key", resourceCulture);
            }
        }
        
        public static string shortcut_key_trigger_touch_head {
            get {
                return ResourceManager.GetString("shortcut_key_trigger_touch_head", resourceCulture);
            }
        }
        
        public static string ShowDetails {
            get {
                return ResourceManager.GetString("ShowDetails", resourceCulture);
            }
        }
        
        public static string Sign_in {
            get {
                return ResourceManager.GetString("Sign_in", resourceCulture);
            }
        }
        
        public static string Sign_in_Register {
            get {
                return ResourceManager.GetString("Sign_in_Register", resourceCulture);
            }
        }
        
        public static string Sign_In_With_SMS_Code {
            get {
                return ResourceManager.GetString("Sign_In_With_SMS_Code", resourceCulture);
            }
        }
        
        public static string sign_out {
            get {
                return ResourceManager.GetString("sign_out", resourceCulture);
            }
        }
        
        public static string SignBackIn {
            get {
                return ResourceManager.GetString("SignBackIn", resourceCulture);
            }
        }
        
        public static string SignIn {
            get {
                return ResourceManager.GetString("SignIn", resourceCulture);
            }
        }
        
        public static string small {
            get {
                return ResourceManager.GetString("small", resourceCulture);
            }
        }
        
        public static string smooth_conversation_switch_development {
            get {
                return ResourceManager.GetString("smooth_conversation_switch_development", resourceCulture);
            }
        }
        
        public static string sound {
            get {
                return ResourceManager.GetString("sound", resourceCulture);
            }
        }
        
        public static string sound_switch {
            get {
                return ResourceManager.GetString("sound_switch", resourceCulture);
            }
        }
        
        public static string Spend {
            get {
                return ResourceManager.GetString("Spend", resourceCulture);
            }
        }
        
        public static string start_automatically_at_startup {
            get {
                return ResourceManager.GetString("start_automatically_at_startup", resourceCulture);
            }
        }
        
        public static string start_recording {
            get {
                return ResourceManager.GetString("start_recording", resourceCulture);
            }
        }
        
        public static string stop_recording {
            get {
                return ResourceManager.GetString("stop_recording", resourceCulture);
            }
        }
        
        public static string story {
            get {
                return ResourceManager.GetString("story", resourceCulture);
            }
        }
        
        public static string strive_to_knock_the_code_ing_stay_tuned {
            get {
                return ResourceManager.GetString("strive_to_knock_the_code_ing_stay_tuned", resourceCulture);
            }
        }
        
        public static string Submission_Failed_Please_Retry {
            get {
                return ResourceManager.GetString("Submission_Failed_Please_Retry", resourceCulture);
            }
        }
        
        public static string Submission_Successful {
            get {
                return ResourceManager.GetString("Submission_Successful", resourceCulture);
            }
        }
        
        public static string submit {
            get {
                return ResourceManager.GetString("submit", resourceCulture);
            }
        }
        
        public static string Switch_Live_Streaming_Mode {
            get {
                return ResourceManager.GetString("Switch_Live_Streaming_Mode", resourceCulture);
            }
        }
        
        public static string Switch_Live_Streaming_Mode_Desc {
            get {
                return ResourceManager.GetString("Switch_Live_Streaming_Mode_Desc", resourceCulture);
            }
        }
        
        public static string switch_notification_desc {
            get {
                return ResourceManager.GetString("switch_notification_desc", resourceCulture);
            }
        }
        
        public static string switch_notification_detail_desc {
            get {
                return ResourceManager.GetString("switch_notification_detail_desc", resourceCulture);
            }
        }
        
        public static string switch_notification_detail_title {
            get {
                return ResourceManager.GetString("switch_notification_detail_title", resourceCulture);
            }
        }
        
        public static string switch_notification_sound_desc {
            get {
                return ResourceManager.GetString("switch_notification_sound_desc", resourceCulture);
            }
        }
        
        public static string switch_notification_sound_title {
            get {
                return ResourceManager.GetString("switch_notification_sound_title", resourceCulture);
            }
        }
        
        public static string switch_notification_title {
            get {
                return ResourceManager.GetString("switch_notification_title", resourceCulture);
            }
        }
        
        public static string teamMemberInitiateTopicOnGenshinPlayAutoOpenRecordingSwitch {
            get {
                return ResourceManager.GetString("teamMemberInitiateTopicOnGenshinPlayAutoOpenRecordingSwitch", resourceCulture);
            }
        }
        
        public static string tease_v {
            get {
                return ResourceManager.GetString("tease_v", resourceCulture);
            }
        }
        
        public static string tease_v_out {
            get {
                return ResourceManager.GetString("tease_v_out", resourceCulture);
            }
        }
        
        public static string tease_v_txj {
            get {
                return ResourceManager.GetString("tease_v_txj", resourceCulture);
            }
        }
        
        public static string the_confirmation_password_does_not_match_the_password {
            get {
                return ResourceManager.GetString("the_confirmation_password_does_not_match_the_password", resourceCulture);
            }
        }
        
        public static string the_current_process_already_exists {
            get {
                return ResourceManager.GetString("the_current_process_already_exists", resourceCulture);
            }
        }
        
        public static string the_current_version_is_too_low_you_need_to_upgrade_to_the_latest_version_to_use_it_normally {
            get {
                return ResourceManager.GetString("the_current_version_is_too_low_you_need_to_upgrade_to_the_latest_version_to_use_it_norm" +
                        "ally", resourceCulture);
            }
        }
        
        public static string the_higher_the_initiative_of_the_conversation_the_more_often_the_ai_partner_will_initiate_the_conversation {
            get {
                return ResourceManager.GetString("the_higher_the_initiative_of_the_conversation_the_more_often_the_ai_partner_will_initiat" +
                        "e_the_conversation", resourceCulture);
            }
        }
        
        public static string the_invitation_code_must_be_6_digits {
            get {
                return ResourceManager.GetString("the_invitation_code_must_be_6_digits", resourceCulture);
            }
        }
        
        public static string The_Length_has_to_be_between_6To18_digits {
            get {
                return ResourceManager.GetString("The_Length_has_to_be_between_6To18_digits", resourceCulture);
            }
        }
        
        public static string the_mailbox_format_is_incorrect {
            get {
                return ResourceManager.GetString("the_mailbox_format_is_incorrect", resourceCulture);
            }
        }
        
        public static string the_mobile_phone_number_is_already_registered_please_change_the_mobile_phone_number {
            get {
                return ResourceManager.GetString("the_mobile_phone_number_is_already_registered_please_change_the_mobile_phone_number", resourceCulture);
            }
        }
        
        public static string the_password_contains_at_least_two_of_the_alphanumeric_symbols {
            get {
                return ResourceManager.GetString("the_password_contains_at_least_two_of_the_alphanumeric_symbols", resourceCulture);
            }
        }
        
        public static string the_password_length_must_be_between_6To16_digits {
            get {
                return ResourceManager.GetString("the_password_length_must_be_between_6To16_digits", resourceCulture);
            }
        }
        
        public static string the_request_service_failed {
            get {
                return ResourceManager.GetString("the_request_service_failed", resourceCulture);
            }
        }
        
        public static string the_run_file_does_not_exist_or_has_been_changed_the_setting_failed {
            get {
                return ResourceManager.GetString("the_run_file_does_not_exist_or_has_been_changed_the_setting_failed", resourceCulture);
            }
        }
        
        public static string the_server_did_not_return_data {
            get {
                return ResourceManager.GetString("the_server_did_not_return_data", resourceCulture);
            }
        }
        
        public static string the_server_side_audio_is_played {
            get {
                return ResourceManager.GetString("the_server_side_audio_is_played", resourceCulture);
            }
        }
        
        public static string the_shortcut_key_cannot_be_empty {
            get {
                return ResourceManager.GetString("the_shortcut_key_cannot_be_empty", resourceCulture);
            }
        }
        
        public static string the_shortcut_key_is_occupied_by_another_program_and_the_registration_fails {
            get {
                return ResourceManager.GetString("the_shortcut_key_is_occupied_by_another_program_and_the_registration_fails", resourceCulture);
            }
        }
        
        public static string the_shortcut_key_works {
            get {
                return ResourceManager.GetString("the_shortcut_key_works", resourceCulture);
            }
        }
        
        public static string the_shortcut_keys_for_starting_and_ending_voice_input_can_be_customized_and_support_single_button_or_two_button_control_such_as_tab_shift_z_etc_click_on_the_input_box_and_press_the_key_you_want_to_modify_the_shortcut {
            get {
                return ResourceManager.GetString("the_shortcut_keys_for_starting_and_ending_voice_input_can_be_customized_and_support_si" +
                        "ngle_button_or_two_button_control_such_as_tab_shift_z_etc_click_on_the_input_bo" +
                        "x_and_press_the_key_you_want_to_modify_the_shortcut", resourceCulture);
            }
        }
        
        public static string the_sound_is_too_small_causing_the_recording_to_fail {
            get {
                return ResourceManager.GetString("the_sound_is_too_small_causing_the_recording_to_fail", resourceCulture);
            }
        }
        
        public static string the_update_failed {
            get {
                return ResourceManager.GetString("the_update_failed", resourceCulture);
            }
        }
        
        public static string the_update_is_complete {
            get {
                return ResourceManager.GetString("the_update_is_complete", resourceCulture);
            }
        }
        
        public static string the_user_name_cannot_be_a_pure_number {
            get {
                return ResourceManager.GetString("the_user_name_cannot_be_a_pure_number", resourceCulture);
            }
        }
        
        public static string the_user_name_cannot_be_included_AT {
            get {
                return ResourceManager.GetString("the_user_name_cannot_be_included_AT", resourceCulture);
            }
        }
        
        public static string TheAccountHasBeenCancelledSuccessfully {
            get {
                return ResourceManager.GetString("TheAccountHasBeenCancelledSuccessfully", resourceCulture);
            }
        }
        
        public static string TheAccountIsAlreadySignedInOnAnotherDevice {
            get {
                return ResourceManager.GetString("TheAccountIsAlreadySignedInOnAnotherDevice", resourceCulture);
            }
        }
        
        public static string TheBalanceIsInsufficient {
            get {
                return ResourceManager.GetString("TheBalanceIsInsufficient", resourceCulture);
            }
        }
        
        public static string TheBalanceOfCommasIsInsufficient {
            get {
                return ResourceManager.GetString("TheBalanceOfCommasIsInsufficient", resourceCulture);
            }
        }
        
        public static string TheBindingIsSuccessful {
            get {
                return ResourceManager.GetString("TheBindingIsSuccessful", resourceCulture);
            }
        }
        
        public static string TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou {
            get {
                return ResourceManager.GetString("TheInformationHasBeenConfirmedPleaseWaitWhileWeAreProcessingItForYou", resourceCulture);
            }
        }
        
        public static string TheMobilePhoneNumberHasBeenAssociatedWithAnotherAccountWhetherToChangeToTheCurrentAccountTheOriginalAccountDataWillBeLostAfterTheBindingPleaseBeCautiousAboutChangingTheBinding {
            get {
                return ResourceManager.GetString("TheMobilePhoneNumberHasBeenAssociatedWithAnotherAccountWhetherToChangeToTheCurrentAcco" +
                        "untTheOriginalAccountDataWillBeLostAfterTheBindingPleaseBeCautiousAboutChangingT" +
                        "heBinding", resourceCulture);
            }
        }
        
        public static string TheModificationWasSuccessful {
            get {
                return ResourceManager.GetString("TheModificationWasSuccessful", resourceCulture);
            }
        }
        
        public static string ThePasswordIsInconsistentWithTheConfirmationPassword {
            get {
                return ResourceManager.GetString("ThePasswordIsInconsistentWithTheConfirmationPassword", resourceCulture);
            }
        }
        
        public static string TheQqNumberHasBeenLinkedToAnotherAccountWhetherToChangeToTheCurrentAccountTheOriginalAccountDataWillBeLostAfterTheChangePleaseBeCautiousAboutChangingTheBinding {
            get {
                return ResourceManager.GetString("TheQqNumberHasBeenLinkedToAnotherAccountWhetherToChangeToTheCurrentAccountTheOriginalA" +
                        "ccountDataWillBeLostAfterTheChangePleaseBeCautiousAboutChangingTheBinding", resourceCulture);
            }
        }
        
        public static string ThereAreStillUnfinishedTasksAtTheMoment {
            get {
                return ResourceManager.GetString("ThereAreStillUnfinishedTasksAtTheMoment", resourceCulture);
            }
        }
        
        public static string TheSetupWasSuccessful {
            get {
                return ResourceManager.GetString("TheSetupWasSuccessful", resourceCulture);
            }
        }
        
        public static string TheStartupFileCannotBeDetectedSoPleaseConfirmAndReEnterIt {
            get {
                return ResourceManager.GetString("TheStartupFileCannotBeDetectedSoPleaseConfirmAndReEnterIt", resourceCulture);
            }
        }
        
        public static string TheUnbindingIsSuccessful {
            get {
                return ResourceManager.GetString("TheUnbindingIsSuccessful", resourceCulture);
            }
        }
        
        public static string TheVerificationCodeIsIncorrect {
            get {
                return ResourceManager.GetString("TheVerificationCodeIsIncorrect", resourceCulture);
            }
        }
        
        public static string TheWeChatAccountHasBeenAssociatedWithAnotherAccountWhetherToChangeToTheCurrentAccountTheOriginalAccountDataWillBeLostAfterTheChangePleaseBeCautiousAboutChangingTheBinding {
            get {
                return ResourceManager.GetString("TheWeChatAccountHasBeenAssociatedWithAnotherAccountWhetherToChangeToTheCurrentAccountT" +
                        "heOriginalAccountDataWillBeLostAfterTheChangePleaseBeCautiousAboutChangingTheBin" +
                        "ding", resourceCulture);
            }
        }
        
        public static string this_update_is_important {
            get {
                return ResourceManager.GetString("this_update_is_important", resourceCulture);
            }
        }
        
        public static string TipsForChangingTies {
            get {
                return ResourceManager.GetString("TipsForChangingTies", resourceCulture);
            }
        }
        
        public static string titlever {
            get {
                return ResourceManager.GetString("titlever", resourceCulture);
            }
        }
        
        public static string ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_D {
            get {
                return ResourceManager.GetString("ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_D", resourceCulture);
            }
        }
        
        public static string ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_H {
            get {
                return ResourceManager.GetString("ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_H", resourceCulture);
            }
        }
        
        public static string ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_Txj {
            get {
                return ResourceManager.GetString("ToAddAGameUsingDragDropFilesYouMustRunTheApplicationAsANonAdministrator_Txj", resourceCulture);
            }
        }
        
        public static string Top_Mode {
            get {
                return ResourceManager.GetString("Top_Mode", resourceCulture);
            }
        }
        
        public static string touch_the_head_button_settings {
            get {
                return ResourceManager.GetString("touch_the_head_button_settings", resourceCulture);
            }
        }
        
        public static string touching_the_head_is_a_way_to_express_satisfaction_with_the_current_ai_partner_you_can_click_the_partner_s_head_with_the_mouse_you_can_also_press_this_button {
            get {
                return ResourceManager.GetString("touching_the_head_is_a_way_to_express_satisfaction_with_the_current_ai_partner_you_can" +
                        "_click_the_partner_s_head_with_the_mouse_you_can_also_press_this_button", resourceCulture);
            }
        }
        
        public static string Turn_On_Sound {
            get {
                return ResourceManager.GetString("Turn_On_Sound", resourceCulture);
            }
        }
        
        public static string TXMascot {
            get {
                return ResourceManager.GetString("TXMascot", resourceCulture);
            }
        }
        
        public static string Unbind {
            get {
                return ResourceManager.GetString("Unbind", resourceCulture);
            }
        }
        
        public static string UnbindingFailed {
            get {
                return ResourceManager.GetString("UnbindingFailed", resourceCulture);
            }
        }
        
        public static string UnbindingPrompt {
            get {
                return ResourceManager.GetString("UnbindingPrompt", resourceCulture);
            }
        }
        
        public static string Uncompleted {
            get {
                return ResourceManager.GetString("Uncompleted", resourceCulture);
            }
        }
        
        public static string unidentify_screen_information {
            get {
                return ResourceManager.GetString("unidentify_screen_information", resourceCulture);
            }
        }
        
        public static string unmute {
            get {
                return ResourceManager.GetString("unmute", resourceCulture);
            }
        }
        
        public static string UP_chart {
            get {
                return ResourceManager.GetString("UP_chart", resourceCulture);
            }
        }
        
        public static string update_failed_please_try_again {
            get {
                return ResourceManager.GetString("update_failed_please_try_again", resourceCulture);
            }
        }
        
        public static string update_now {
            get {
                return ResourceManager.GetString("update_now", resourceCulture);
            }
        }
        
        public static string updated {
            get {
                return ResourceManager.GetString("updated", resourceCulture);
            }
        }
        
        public static string UpdateProactiveConversationFrequencyFailed {
            get {
                return ResourceManager.GetString("UpdateProactiveConversationFrequencyFailed", resourceCulture);
            }
        }
        
        public static string updating {
            get {
                return ResourceManager.GetString("updating", resourceCulture);
            }
        }
        
        public static string use_roles {
            get {
                return ResourceManager.GetString("use_roles", resourceCulture);
            }
        }
        
        public static string UseCompassCoinsToBuyEnergyBatteriesInTheMallToRechargeTheDimensionalHub {
            get {
                return ResourceManager.GetString("UseCompassCoinsToBuyEnergyBatteriesInTheMallToRechargeTheDimensionalHub", resourceCulture);
            }
        }
        
        public static string user_experience_rules {
            get {
                return ResourceManager.GetString("user_experience_rules", resourceCulture);
            }
        }
        
        public static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }
        
        public static string UsingNow {
            get {
                return ResourceManager.GetString("UsingNow", resourceCulture);
            }
        }
        
        public static string validPhoneNumberOrEmail {
            get {
                return ResourceManager.GetString("validPhoneNumberOrEmail", resourceCulture);
            }
        }
        
        public static string Verification_Code {
            get {
                return ResourceManager.GetString("Verification_Code", resourceCulture);
            }
        }
        
        public static string Verification_Code_from_Your_Text_Message {
            get {
                return ResourceManager.GetString("Verification_Code_from_Your_Text_Message", resourceCulture);
            }
        }
        
        public static string VerifiedByEmail {
            get {
                return ResourceManager.GetString("VerifiedByEmail", resourceCulture);
            }
        }
        
        public static string VerifyByPhone {
            get {
                return ResourceManager.GetString("VerifyByPhone", resourceCulture);
            }
        }
        
        public static string version {
            get {
                return ResourceManager.GetString("version", resourceCulture);
            }
        }
        
        public static string version_information {
            get {
                return ResourceManager.GetString("version_information", resourceCulture);
            }
        }
        
        public static string ViewTasks {
            get {
                return ResourceManager.GetString("ViewTasks", resourceCulture);
            }
        }
        
        public static string VoiceSystemBreak {
            get {
                return ResourceManager.GetString("VoiceSystemBreak", resourceCulture);
            }
        }
        
        public static string volume {
            get {
                return ResourceManager.GetString("volume", resourceCulture);
            }
        }
        
        public static string warn {
            get {
                return ResourceManager.GetString("warn", resourceCulture);
            }
        }
        
        public static string webview2_autoinstall_tip {
            get {
                return ResourceManager.GetString("webview2_autoinstall_tip", resourceCulture);
            }
        }

        public static string Wechat {
            get {
                return ResourceManager.GetString("Wechat", resourceCulture);
            }
        }

        public static string WeChatLogin {
            get {
                return ResourceManager.GetString("WeChatLogin", resourceCulture);
            }
        }

        public static string weekly {
            get {
                return ResourceManager.GetString("weekly", resourceCulture);
            }
        }
        
        public static string Welcom_To_App {
            get {
                return ResourceManager.GetString("Welcom_To_App", resourceCulture);
            }
        }
        
        public static string WhatIsADiamond {
            get {
                return ResourceManager.GetString("WhatIsADiamond", resourceCulture);
            }
        }
        
        public static string WhatIsComicCoin {
            get {
                return ResourceManager.GetString("WhatIsComicCoin", resourceCulture);
            }
        }
        
        public static string WhatIsIntimacy {
            get {
                return ResourceManager.GetString("WhatIsIntimacy", resourceCulture);
            }
        }
        
        public static string WhatIsTheBatteryValue {
            get {
                return ResourceManager.GetString("WhatIsTheBatteryValue", resourceCulture);
            }
        }
        
        public static string when_you_are_not_satisfied_with_the_current_conversation_you_can_click_this_button_to_quickly_interrupt_the_ai_partner {
            get {
                return ResourceManager.GetString("when_you_are_not_satisfied_with_the_current_conversation_you_can_click_this_button_to_quickly_interrupt_the_ai_partner", resourceCulture);
            }
        }
        
        public static string when_you_open_a_smooth_conversation_your_ai_partner_can_hear_everything_you_say_without_having_to_tap_the_dialogue_button_repeatedly {
            get {
                return ResourceManager.GetString("when_you_open_a_smooth_conversation_your_ai_partner_can_hear_everything_you_say_withou" +
                        "t_having_to_tap_the_dialogue_button_repeatedly", resourceCulture);
            }
        }
        
        public static string while_listening_press_the_dialogue_button_again_to_stop_typing {
            get {
                return ResourceManager.GetString("while_listening_press_the_dialogue_button_again_to_stop_typing", resourceCulture);
            }
        }
        
        public static string WrongPassword {
            get {
                return ResourceManager.GetString("WrongPassword", resourceCulture);
            }
        }
        
        public static string Years_Old {
            get {
                return ResourceManager.GetString("Years_Old", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string you_can_go_to_download_the_latest_version {
            get {
                return ResourceManager.GetString("you_can_go_to_download_the_latest_version", resourceCulture);
            }
        }
        
        public static string you_recevice_a_new_message {
            get {
                return ResourceManager.GetString("you_recevice_a_new_message", resourceCulture);
            }
        }
        
        public static string YouCanContactUsInTheFollowingWaysLookingForwardToYourJoiningWeWillGetBetterTogether {
            get {
                return ResourceManager.GetString("YouCanContactUsInTheFollowingWaysLookingForwardToYourJoiningWeWillGetBetterTogether", resourceCulture);
            }
        }
        
        public static string YouDoNotHaveTheRoleWhetherItIsConsumed {
            get {
                return ResourceManager.GetString("YouDoNotHaveTheRoleWhetherItIsConsumed", resourceCulture);
            }
        }
        
        public static string Your_6_Digits_Invitation_Code {
            get {
                return ResourceManager.GetString("Your_6_Digits_Invitation_Code", resourceCulture);
            }
        }
        
        public static string Your_Mail_Address {
            get {
                return ResourceManager.GetString("Your_Mail_Address", resourceCulture);
            }
        }
        
        public static string YourDeviceIsNotConnectedToTheInternetPleaseCheckTheNetworkConnectionAndTryAgain {
            get {
                return ResourceManager.GetString("YourDeviceIsNotConnectedToTheInternetPleaseCheckTheNetworkConnectionAndTryAgain", resourceCulture);
            }
        }
        
        public static string YouWonTBeAbleToLogInWithQqAfterUnbindingAreYouSureYouWantToUnbind {
            get {
                return ResourceManager.GetString("YouWonTBeAbleToLogInWithQqAfterUnbindingAreYouSureYouWantToUnbind", resourceCulture);
            }
        }
    }
}
