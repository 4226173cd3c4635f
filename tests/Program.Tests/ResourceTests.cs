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
    public void Every_language_key_resolves_to_a_text()
    {
        var keys = typeof(Language).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();

        Assert.Equal(544, keys.Count);
        Assert.All(keys, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
    }

    [Fact]
    public void Chat_state_texts_looked_up_by_key_resolve()
    {
        var keys = Enum.GetValues<ChatState>().Select(s => s.GetDescription()).Where(k => k != null).ToList();

        Assert.NotEmpty(keys);
        Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(new CultureResource()[k]), k));
    }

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
