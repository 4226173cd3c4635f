using System.Text.Json;
using PetService.Http.CheckVersion;
using PetService.Http.Login;
using PetService.Http.Setting;
using Xunit;

namespace Program.Tests;

[Collection("http")]
public class LoginAndSettingTests
{
    /// <summary>
    /// Parses the body of the i-th recorded request; the first one by default.
    /// </summary>
    private static JsonElement Body(LoopbackServer server, int i = 0) => JsonDocument.Parse(server.Requests[i].Body).RootElement;

    [Fact]
    public async Task LoginByPhoneCode_posts_the_code_and_reads_the_tokens()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{\"access_token\":\"at\",\"refresh_token\":\"rt\",\"is_register\":true,\"user_id\":42}}");

        // Argument order is invitation code, phone, verify code, distribution source, as the body
        // check below shows.
        var res = await LoginRequest.LoginByPhoneCode("inv", "13800000000", "1234", "store");

        Assert.Equal(("POST", LoginHttpUrl.LoginByPhoneCodeAPI), (server.Requests[0].Method, server.Requests[0].Path));
        var body = Body(server);
        Assert.Equal(("inv", "13800000000", "1234", "store"), (body.GetProperty("invitation_code").GetString(), body.GetProperty("phone").GetString(), body.GetProperty("verify_code").GetString(), body.GetProperty("distribution_source").GetString()));
        // user_id is read as a long (42L).
        Assert.Equal((0, "at", "rt", true, 42L), (res.ErrorCode, res.Data.AccessToken, res.Data.RefreshToken, res.Data.IsRegister, res.Data.UserId));
    }

    [Fact]
    public async Task Verification_codes_are_sent_then_checked_for_a_verify_token()
    {
        // The first reply answers the send, the second the check.
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{}}").Reply("{\"code\":0,\"msg\":\"\",\"data\":{\"verify_token\":\"vt\"}}");

        var sent = await VerificationCodeRequest.SendAsync("13800000000");
        var verified = await VerifyCodeRequest.VerifyPhoneCode("13800000000", "1234");

        Assert.Equal(0, sent.ErrorCode);
        // Sending goes through LoginHttpUrl while checking goes through SettingHttpUrl.
        Assert.Equal(LoginHttpUrl.SendPhoneCodeAPI, server.Requests[0].Path);
        Assert.Equal("13800000000", Body(server).GetProperty("phone").GetString());
        Assert.Equal(SettingHttpUrl.VerifyPhoneCodeAPI, server.Requests[1].Path);
        Assert.Equal("1234", Body(server, 1).GetProperty("verify_code").GetString());
        Assert.Equal("vt", verified.Data.VerifyToken);
    }

    [Fact]
    public async Task UpdatePasswordInterface_posts_the_new_password_with_the_verify_token()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"ok\",\"data\":{}}");

        // The password argument is posted exactly as given; no hashing happens between the call
        // and the body.
        var res = await UpdatePasswordRequest.UpdatePasswordInterface("md5pwd", "vt");

        Assert.Equal(0, res.ErrorCode);
        Assert.Equal(("POST", SettingHttpUrl.UpdatePasswordAPI), (server.Requests[0].Method, server.Requests[0].Path));
        Assert.Equal(("md5pwd", "vt"), (Body(server).GetProperty("password").GetString(), Body(server).GetProperty("verify_token").GetString()));
    }

    [Fact]
    public async Task GetInfo_reads_the_user_profile()
    {
        // vip_status is null, coins and diamonds are strings, and electricity is a number. The
        // model must accept each of these shapes.
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{\"id\":7,\"username\":\"neko\",\"vip_status\":null,\"is_superuser\":false,\"character_language\":\"ja\",\"character_being_used\":3,\"figure_being_id\":9,\"coins\":\"120\",\"diamonds\":\"5\",\"electricity\":80,\"privacy_mode_switch\":true,\"user_figure_action\":{\"9\":{\"idle\":[1,2]}}}}");

        var res = await User.GetInfo();

        Assert.Equal(("GET", LoginHttpUrl.GetUserInfoAPI), (server.Requests[0].Method, server.Requests[0].Path));
        var d = res.Data;
        Assert.Equal((7L, "neko", (int?)null, "ja", 3L, (long?)9, "120", "5", 80L, true), (d.Id, d.UserName, d.VipStatus, d.CharacterLanguage, d.CharacterBeingUsed, d.FigureBeingId, d.Coins, d.Diamonds, d.Electricity, d.PrivacyModeSwitch));
        // Round-tripped through JSON so the check depends only on the shape: figure 9 maps "idle"
        // to [1, 2].
        Assert.Equal(new[] { 1, 2 }, JsonSerializer.Deserialize<Dictionary<long, Dictionary<string, List<int>>>>(JsonSerializer.Serialize(d.UserFigureAction))[9]["idle"]);
    }

    [Fact]
    public async Task ReportUserAction_posts_the_action_name_value_and_content()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"ok\",\"data\":{}}");
        var shot = new User.ServerMessageID { ClientMessageId = "c1", CurrentAudioScreenShot = "shot.png", Game = "chess" };

        var res = await User.ReportUserAction(User.UserActionType.TALK_WITH_SCREENSHOT, "3", shot, 1700000000);

        Assert.Equal(0, res.ErrorCode);
        Assert.Equal(PetService.Http.UserAction.UserActionHttpUrl.ReportUserActionAPI, server.Requests[0].Path);
        var body = Body(server);
        // action_type is sent both as the enum name and as its integer. character_id is sent as a
        // string.
        Assert.Equal(("TALK_WITH_SCREENSHOT", (int)User.UserActionType.TALK_WITH_SCREENSHOT, "3", 1700000000), (body.GetProperty("action_type").GetString(), body.GetProperty("action_type_value").GetInt32(), body.GetProperty("character_id").GetString(), body.GetProperty("action_time").GetInt32()));
        var content = body.GetProperty("action_content");
        Assert.Equal(("c1", "shot.png", "chess"), (content.GetProperty("client_message_id").GetString(), content.GetProperty("current_audio_screen_shot").GetString(), content.GetProperty("game").GetString()));
    }

    [Fact]
    public async Task GetClientVersion_reads_the_version_info()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{\"version\":\"2.1.0\",\"description\":\"fixes\",\"md5_sign\":\"abc\",\"is_force_install\":true,\"is_auto_install\":false}}");

        var res = await CheckVersionRequest.GetClientVersion();

        Assert.Equal(("GET", CheckVersionHttpUrl.GetClientVersionAPI), (server.Requests[0].Method, server.Requests[0].Path));
        Assert.Equal(("2.1.0", "fixes", "abc", true, false), (res.Data.Version, res.Data.Description, res.Data.Md5Sign, res.Data.IsForceInstall, res.Data.IsAutoInstall));
    }

    [Fact]
    public async Task Unbinding_and_the_privacy_switch_post_to_the_server()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{}}").Reply("{\"code\":0,\"msg\":\"\",\"data\":{}}");

        var unbind = await UpdateAccountRequest.UnbindQQOrWXInterface(2);
        var privacy = await UpdateAccountRequest.UpdatePrivacyModeInterface(true);

        Assert.Equal((0, 0), (unbind.ErrorCode, privacy.ErrorCode));
        // The account kind goes in a field named "type".
        Assert.Equal(("POST", SettingHttpUrl.UnbindQQOrWXAPI, 2), (server.Requests[0].Method, server.Requests[0].Path, Body(server).GetProperty("type").GetInt32()));
        // The privacy switch is posted through the general user-info endpoint.
        Assert.Equal(("POST", SettingHttpUrl.UpdateUserInfoAPI, true), (server.Requests[1].Method, server.Requests[1].Path, Body(server, 1).GetProperty("privacy_mode_switch").GetBoolean()));
    }
}
