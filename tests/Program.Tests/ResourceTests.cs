using System.Reflection;
using NLog;
using NLog.Targets;
using PetClient.Helper;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.Helper.Extend;
using PetDesktopApp.Helper.Log;
using Xunit;

namespace Program.Tests;

public class ResourceTests
{

    [Fact]
    public void Logging_finds_its_allfile_target_in_the_log_folder()
    {
        LogUtil.LogInfo("resource test");

        var target = LogManager.Configuration.FindTargetByName<FileTarget>("allfile");
        Assert.NotNull(target);
        var file = target.FileName.Render(LogEventInfo.CreateNullEvent());
        Assert.Equal(("Log", $"{DateTime.Now:yyyy-MM-dd}.log"), (Path.GetFileName(Path.GetDirectoryName(file)), Path.GetFileName(file)));
    }
}
