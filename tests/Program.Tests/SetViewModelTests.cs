using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.ViewModels.Set;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using Config = PetDesktopApp.Domain.Model.Config;
using static PetDesktopApp.ViewModels.Set.SetViewModel;

namespace Program.Tests;

/// <summary>
/// xUnit runs tests in one collection one after another, so tests that point the shared HTTP client
/// at a loopback server never overlap.
/// </summary>
[Collection("http")]
public class SetViewModelTests
{
    /// <summary>
    /// Hands back the very Config the test holds, so the test can read what the view model wrote
    /// into it.
    /// </summary>
    internal class Provider(Config config) : IConfigReaderProvider
    {
        public IConfigReader GetConfig() => config;
    }

    private static EventAggregator Events()
    {
        // UIThread subscribers then run at once on the publishing thread
        SynchronizationContext.SetSynchronizationContext(null);
        return new EventAggregator();
    }

    [Fact]
    public void Saving_a_switch_writes_the_config_and_publishes_it()
    {
        var config = new Config();
        var ea = Events();
        bool? topmost = null;
        ScreenshotSetChangeArg screenshot = null;
        ea.GetEvent<CharactorTopMostChangeEvent>().Subscribe(v => topmost = v);
        ea.GetEvent<ScreenshotSetChange>().Subscribe(a => screenshot = a);
        var vm = new SetViewModel(null, ea, new Provider(config));

        vm.IsCharactorTopmost = true;
        // Screenshot arrives as an event, not a property; the view model must save it and
        // re-publish it.
        ea.GetEvent<ScreenshotSetChange>().Publish(new ScreenshotSetChangeArg { Value = true });

        Assert.True(config.IsCharactorTopmost);
        Assert.True(topmost);
        Assert.True(config.Screenshot);
        // The test's handler sees its own publish first, then the view model's re-publish; the
        // last capture must carry IsOnlyNotifySetHasChanged.
        Assert.True(screenshot is { Value: true, IsOnlyNotifySetHasChanged: true });
    }

    [Theory]
    [InlineData("ja", "ja")]
    [InlineData(null, "zh-CN")]
    public void LoadLanguageSet_uses_the_saved_ui_language_else_the_area_default(string? saved, string culture)
    {
        var ea = Events();
        int changed = 0;
        ea.GetEvent<LanguageChanged>().Subscribe(() => changed++);

        new SetViewModel(null, ea, new Provider(new Config { UILanguage = saved })).LoadLanguageSet();

        // LanguageChanged must fire exactly once per load.
        Assert.Equal((culture, 1), (Language.Culture.Name, changed));
        // Culture is static, so reset it to keep later tests from inheriting it.
        Language.Culture = null;
    }

    [Fact]
    public void Changing_the_phone_verifies_the_bound_one_first_and_sets_a_new_one_directly()
    {
        // With a bound phone and a password, the phone is shown masked: "13800001234" becomes
        // "138****1234".
        var vm = new SetViewModel(null, Events(), new Provider(new Config())) { RealPhone = "13800001234", HasPassword = true };

        var (dialog, info) = vm.AccountDialog(VerifyTypeNum.PhoneType);
        Assert.Equal((DialogType.VerifyAccountPage, VerifyTypeNum.PhoneType, "138****1234", true), (dialog, info.VerifyTypeInfo, info.PhoneInfo, info.PasswordInfo));

        // With no bound phone there is nothing to verify, so the update page opens directly.
        vm.RealPhone = null;
        Assert.Equal(DialogType.UpdateAccountPage, vm.AccountDialog(VerifyTypeNum.PhoneType).Item1);

        vm.HasPassword = false;
        // Deletion with no password gives no dialog info at all.
        Assert.Null(vm.AccountDialog(VerifyTypeNum.AccountDeletionType).Item2);
    }

    [Fact]
    public async Task Redeeming_a_code_posts_it_then_refreshes_the_user_and_tells_the_result()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"redeemed\",\"data\":{}}");
        var ea = Events();
        var toast = new TaskCompletionSource<string>();
        int updates = 0;
        ea.GetEvent<UpdateUserInfo>().Subscribe(() => updates++);
        ea.GetEvent<ToastMessageEvent>().Subscribe(a => toast.TrySetResult(a.Message));
        // The spaces around the code are trimmed before posting; see the body asserted below.
        var vm = new SetViewModel(null, ea, new Provider(new Config())) { RedemptionCode = " ABC123 " };

        ((System.Windows.Input.ICommand)vm.RedeemCmd).Execute(null);

        // The command runs asynchronously; the timeout turns a hang into a failure.
        Assert.Equal("redeemed", await toast.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(("POST", PetService.Http.Setting.SettingHttpUrl.RedeemCodeAPI, "{\"code\":\"ABC123\"}"), (server.Requests[0].Method, server.Requests[0].Path, server.Requests[0].Body));
        // On success the user info is refreshed once and the input is cleared.
        Assert.Equal((1, ""), (updates, vm.RedemptionCode));
    }
}

/// <summary>
/// ContainerLocator.Container is static, so tests that replace it are kept in their own collection.
/// </summary>
[Collection("container")]
public class WebPageSetConfigTests
{
    [Fact]
    public async Task SetConfig_tells_the_page_when_the_character_language_was_not_set()
    {
        var vm = new SetViewModel(null, new EventAggregator(), new SetViewModelTests.Provider(new Config()))
        {
            CharacterLanguages = [new PetService.Http.Setting.CharacterLanguage { LanguageValue = "en" }]
        };
        var container = new Prism.Unity.UnityContainerExtension();
        container.RegisterInstance(vm);
        ContainerLocator.Container = container;

        // "xx" matches none of the listed languages, so the page must get code -1.
        var reply = await new PetDesktopApp.Domain.Business.CommonDisclosureMethod.DisclosureMethod().SetConfig("character_language", "xx");

        Assert.Contains("\"code\":-1", reply);
    }
}
