using System.Text.Json;
using PetService.Http;
using PetService.Http.CheckVersion;
using PetService.Http.UserAction;
using Xunit;

namespace Program.Tests;

[Collection("http")]
public class UserActionTests
{
    [Fact]
    public async Task GetActionConfig_reads_the_action_list()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"\",\"data\":{\"actions\":[{\"type\":\"chat\",\"value\":3},{\"type\":\"feed\"}]}}");

        var res = await UserActionInfo.GetActionConfig();

        Assert.Equal(0, res.ErrorCode);
        Assert.Equal("GET", server.Requests[0].Method);
        Assert.Equal(UserActionHttpUrl.GetActionConfigAPI, server.Requests[0].Path);
        // An action with no value reads as 0.
        Assert.Equal(new[] { ("chat", 3), ("feed", 0) }, res.Data.Actions.Select(a => (a.Type, a.Value)));
    }

    [Fact]
    public async Task ReportUserAction_posts_the_wire_keys_with_the_common_headers_and_token()
    {
        using var server = new LoopbackServer().Reply("{\"code\":0,\"msg\":\"ok\",\"data\":{}}");
        AuthorizeManager.Instance.DeviceId = "dev-1";
        // Scheme and token are sent joined by a space.
        AuthorizeManager.Instance.SaveToken("Bearer", "tok");

        var res = await UserActionInfo.ReportUserAction("chat", 3, "42", new { text = "hi" }, 1700000000);

        var seen = server.Requests[0];
        Assert.Equal(0, res.ErrorCode);
        Assert.Equal("POST", seen.Method);
        Assert.Equal(UserActionHttpUrl.ReportUserActionAPI, seen.Path);
        Assert.Equal("dev-1", seen.Headers["device_id"]);
        Assert.Equal("Bearer tok", seen.Headers["Authorization"]);
        var body = JsonDocument.Parse(seen.Body).RootElement;
        Assert.Equal("chat", body.GetProperty("action_type").GetString());
        Assert.Equal(3, body.GetProperty("action_type_value").GetInt32());
        Assert.Equal("42", body.GetProperty("character_id").GetString());
        Assert.Equal("hi", body.GetProperty("action_content").GetProperty("text").GetString());
        Assert.Equal(1700000000, body.GetProperty("action_time").GetInt32());
    }

    [Fact]
    public async Task Failures_come_back_as_error_codes_not_throws()
    {
        using (var server = new LoopbackServer())
        {
            server.Reply("{\"code\":41001,\"msg\":\"bad action\"}");
            var res = await UserActionInfo.ReportUserAction("x", 1, "1", null, 0);
            Assert.Equal((41001, "bad action"), (res.ErrorCode, res.ErrorMessage));

            // A non-JSON body with HTTP 500 gives the status code as ErrorCode and null Data.
            server.Reply("oops", 500);
            var broken = await UserActionInfo.GetActionConfig();
            Assert.Equal(500, broken.ErrorCode);
            Assert.Null(broken.Data);

            // Even on 503 the message from the JSON body reaches the caller.
            server.Reply("{\"code\":50001,\"msg\":\"down\"}", 503);
            var (reachable, message) = await CheckVersionRequest.GetApiVersion();
            Assert.False(reachable);
            Assert.Contains("down", message);
        }

        // Nothing listens on a fresh free port, so the connection is refused; 10061 is the Windows
        // socket code for that.
        HttpManager.Instance.SetServerIp($"http://127.0.0.1:{LoopbackServer.FreePort()}");
        var refused = await UserActionInfo.GetActionConfig();
        Assert.Equal(10061, refused.ErrorCode);
        Assert.False(string.IsNullOrEmpty(refused.ErrorMessage));
    }
}
