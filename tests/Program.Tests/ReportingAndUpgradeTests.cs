using PetClient.Helper;
using PetDesktopApp.Helper;
using PetService.Http.CheckVersion;
using Xunit;

namespace Program.Tests;

[Collection("http")]
public class ReportingAndUpgradeTests
{
    [Fact]
    public async Task CheckNewVersion_finds_only_a_version_newer_than_the_program()
    {
        // 99.1.0 is above any program version and 0.0.1 below it, so only the first counts as new.
        using var server = new LoopbackServer().Reply("{\"code\":0,\"data\":{\"version\":\"99.1.0\",\"download_url\":\"http://127.0.0.1/p.exe\",\"md5_sign\":\"abc\"}}");

        var found = await UpgradeAssistant.CheckNewVersion();

        Assert.Equal(("99.1.0", "http://127.0.0.1/p.exe", "abc"), (found.Verson, found.DownloadUrl, found.Md5Sign));
        Assert.Equal(CheckVersionHttpUrl.GetClientVersionAPI, server.Requests[0].Path);
        server.Reply("{\"code\":0,\"data\":{\"version\":\"0.0.1\"}}");
        Assert.Null(await UpgradeAssistant.CheckNewVersion());
        // A server error also yields null.
        server.Reply("oops", 500);
        Assert.Null(await UpgradeAssistant.CheckNewVersion());
    }

    [Fact]
    public async Task A_newer_version_has_its_package_downloaded()
    {
        string dataPath = FileHelper.DataPath;
        // DataPath is static; it is redirected so the download stays in a temp folder, and
        // restored in finally.
        FileHelper.DataPath = Directory.CreateTempSubdirectory().FullName;
        try
        {
            using var server = new LoopbackServer();
            string package = "installer bytes";
            // md5_sign is computed from the text the second reply serves, so the download passes
            // its check.
            server.Reply($"{{\"code\":0,\"data\":{{\"version\":\"99.0\",\"download_url\":\"{server.Url}/pkg.exe\",\"md5_sign\":\"{MD5Helper.CalculateStringMd5(package)}\"}}}}")
                .Reply(package);
            var upgrade = ContinuousWorker<UpgradeAssistant>.Instance;

            await upgrade.DownloadPackageWhenCheckNew(true);

            Assert.Equal("/pkg.exe", server.Requests[1].Path);
            Assert.Equal(package, File.ReadAllText(upgrade.GetUpgradePackagePath()));
            Assert.Equal(100, upgrade.DownloadPercent);
        }
        finally
        {
            FileHelper.DataPath = dataPath;
        }
    }
}
