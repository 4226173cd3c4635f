using System.Reflection;
using NLog;
using NLog.Targets;
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Helper.Chat;
using PetDesktopApp.Helper.Extend;
using PetDesktopApp.Helper.Log;
using Xunit;

namespace Program.Tests;

public class ResourceTests
{
    /// <summary>
    /// The strings embedded under the name Language.ResourceManager asks for. They are read directly: the
    /// ResourceManager scans the assembly's attributes, and [ThemeInfo] needs WPF, which the test host lacks.
    /// </summary>
    private static Dictionary<string, string> EmbeddedStrings()
    {
        using var stream = typeof(Language).Assembly.GetManifestResourceStream("PetDesktopApp.Assets.LanguageSourse.Language.resources");
        using var reader = new System.Resources.ResourceReader(stream!);
        return reader.Cast<System.Collections.DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value as string);
    }

    [Fact]
    public void Every_language_key_and_chat_state_text_has_a_string()
    {
        var strings = EmbeddedStrings();
        // Keys are mapped the way property names are formed, with each non-word character turned
        // into an underscore.
        var byName = strings.ToDictionary(kv => System.Text.RegularExpressions.Regex.Replace(kv.Key, @"\W", "_"), kv => kv.Value);
        var properties = typeof(Language).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();

        // Must be updated whenever a string is added to or removed from Language.
        Assert.Equal(544, properties.Count);
        Assert.All(properties, p => Assert.False(string.IsNullOrEmpty(byName.GetValueOrDefault(p.Name)), p.Name));
        // Chat states without a description are skipped; every other state must name an embedded
        // key.
        var chatStateKeys = Enum.GetValues<ChatState>().Select(s => s.GetDescription()).Where(k => k != null).ToList();
        Assert.NotEmpty(chatStateKeys);
        Assert.All(chatStateKeys, k => Assert.False(string.IsNullOrEmpty(strings.GetValueOrDefault(k)), k));
    }

    [Fact]
    public void Logging_finds_its_allfile_target_in_the_log_folder()
    {
        LogUtil.LogInfo("resource test");

        var target = LogManager.Configuration.FindTargetByName<FileTarget>("allfile");
        Assert.NotNull(target);
        var file = target.FileName.Render(LogEventInfo.CreateNullEvent());
        // The log goes to a folder named Log, in a file named after today's date.
        Assert.Equal(("Log", $"{DateTime.Now:yyyy-MM-dd}.log"), (Path.GetFileName(Path.GetDirectoryName(file)), Path.GetFileName(file)));
    }
}
