using System.IO.Compression;
using System.Text;
using PetClient.Helper;
using Xunit;

namespace Program.Tests;

// FileHelper.DataPath is shared with the upgrade download test in this collection
[Collection("http")]
public class PetClientTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "petclient-" + Guid.NewGuid().ToString("N"));

    public PetClientTests()
    {
        FileHelper.DataPath = Path.Combine(dir, "Data");
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    private static MemoryStream Zip(params (string name, string text)[] files)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            foreach (var (name, text) in files)
            {
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }
        ms.Position = 0;
        return ms;
    }

    [Fact]
    public void ConfigManager_keeps_values_in_the_data_folder()
    {
        ConfigManager.Save("AppVersion", "1.2.3");
        ConfigManager.Save("WindowPosition", "10,20");

        Assert.True(File.Exists(Path.Combine(dir, "Data", "configmanager.json")));
        Assert.Equal("1.2.3", ConfigManager.Read("AppVersion"));
        Assert.Equal("10,20", ConfigManager.Read("WindowPosition"));
        Assert.Null(ConfigManager.Read("AutoUpdate"));
        ConfigManager.Remove("AppVersion");
        Assert.Null(ConfigManager.Read("AppVersion"));
    }

    [Fact]
    public void ZipHelper_replaces_the_encrypted_model_and_reads_its_files()
    {
        string zipFile = Path.Combine(FileHelper.GetModelResDir(), "7", "abc.zip");
        ZipHelper.AddZipFileToEncryptedZip("abc.zip", Zip(("m/m.model3.json", "old")), zipFile, "abc7");
        ZipHelper.AddZipFileToEncryptedZip("abc.zip", Zip(("m/m.model3.json", "{}")), zipFile, "abc7");

        using var entry = ZipHelper.GetEntryStream(zipFile, "abc.zip", "abc7");
        Assert.Null(ZipHelper.GetEntryStream(zipFile, "other.zip", "abc7"));
        using var model = new ZipHelper(entry, string.Empty, "model/7/abc/");
        Assert.Equal("model/7/abc/", model.Key);
        Assert.Equal("{}", new StreamReader(model.GetStream("m/m.model3.json")).ReadToEnd());
        Assert.Null(model.GetStream("m/missing.png"));
    }

    [Fact]
    public async Task ExtractToDirectoryWithOverwrite_overwrites_the_installed_program()
    {
        string package = Path.Combine(FileHelper.DataPath, "upgrade_package.zip");
        File.WriteAllBytes(package, Zip(("app.exe", "new"), ("lib/a.dll", "a2")).ToArray());
        string target = Path.Combine(FileHelper.DataPath, "../Program", "2.0.0");
        Directory.CreateDirectory(Path.Combine(target, "lib"));
        File.WriteAllText(Path.Combine(target, "app.exe"), "old");
        File.WriteAllText(Path.Combine(target, "lib", "a.dll"), "a1");

        Assert.True(await FileHelper.ExtractToDirectoryWithOverwrite(package, target, true));
        Assert.Equal("new", File.ReadAllText(Path.Combine(target, "app.exe")));
        Assert.Equal("a2", File.ReadAllText(Path.Combine(target, "lib", "a.dll")));

        File.WriteAllText(package, "not a zip");
        Assert.False(await FileHelper.ExtractToDirectoryWithOverwrite(package, target, true));
    }
}
