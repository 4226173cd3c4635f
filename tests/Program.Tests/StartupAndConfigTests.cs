using System.Text;
using PetDesktopApp.Domain.Business.CommandLineParse;
using PetDesktopApp.Domain.Model;
using Xunit;

namespace Program.Tests;

public class StartupAndConfigTests
{
    [Fact]
    public async Task A_normal_start_goes_on()
    {
        var parser = new CommandLineParser();
        Assert.True(await parser.Parse([]));
        Assert.True(await parser.Parse(["autoStartOnBoot"]));
        Assert.True(await parser.Parse(["steamlogin"]));
    }

    [Fact]
    public async Task A_base64_target_from_the_host_goes_on()
    {
        var target = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"page\":\"chat\"}"));
        // The target is base64 of a JSON page request, passed with the --from flag.
        Assert.True(await new CommandLineParser().Parse(["--from=sydavik-campaign-notification", "--target=" + target]));
    }

    [Theory]
    [InlineData("--target=not base64!")]
    [InlineData("--from=")]
    [InlineData("--unknown")]
    public async Task A_bad_argument_stops_start_up(string arg)
    {
        // Each bad argument follows a valid one, so the failure is caused by it alone.
        Assert.False(await new CommandLineParser().Parse(["autoStartOnBoot", arg]));
    }

}
