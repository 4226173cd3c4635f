using Newtonsoft.Json;
using PetClient.Helper;

namespace PetDesktopApp.Domain.Model
{
    /// <summary>
    /// 提供本地设置
    /// </summary>
    public interface IConfigReaderProvider
    {
        IConfigReader GetConfig();
    }

    /// <summary>
    /// 本地设置, 存于 DataPath 下的 config.json; 文件中没有的项取默认值
    /// </summary>
    public class ConfigReaderProvider : IConfigReaderProvider
    {
        private readonly object locker = new object();
        private Config config;

        /// <summary>
        /// 设置文件, 默认为 DataPath 下的 config.json
        /// </summary>
        public string ConfigFile { get; init; } = Path.Combine(FileHelper.DataPath, "config.json");

        /// <summary>
        /// Loads once and caches; later edits to config.json on disk are not reread.
        /// </summary>
        public IConfigReader GetConfig()
        {
            lock (locker)
            {
                // The lock keeps two first callers from loading twice. If Load throws, for example
                // on unreadable JSON, config stays null and the next call retries.
                return config ??= Load();
            }
        }

        /// <summary>
        /// 写回当前设置
        /// </summary>
        public void Save()
        {
            lock (locker)
            {
                // Loads first if needed, so an unloaded provider writes defaults, not null. The
                // whole file is overwritten.
                File.WriteAllText(ConfigFile, JsonConvert.SerializeObject(config ??= Load(), Formatting.Indented));
            }
        }

        private Config Load()
        {
            // Defaults are set before the file is applied, so keys missing from the file keep
            // these values.
            var loaded = new Config
            {
                IsFirstRunKey = true,
                ApiServer = Helper.Config.API_SERVER,
                Volume = 50,
                IsVolumeOpen = true,
                IsShowNotificationDetail = true,
                IsPlayNotificationSound = true,
                InputHotKeySet = new HotKeyInfo(ModifierKeys.Alt, Key.Q),
                TouchHeadHotKeySet = new HotKeyInfo(ModifierKeys.Alt, Key.T),
                StopTalkHotKeySet = new HotKeyInfo(ModifierKeys.Alt, Key.S),
                MinGameAssistantHotKeySet = new HotKeyInfo(ModifierKeys.Alt, Key.M),
            };
            if (File.Exists(ConfigFile))
            {
                // Only properties present in the JSON overwrite the defaults; with no file the
                // defaults stand.
                JsonConvert.PopulateObject(File.ReadAllText(ConfigFile), loaded);
            }
            return loaded;
        }
    }
}
