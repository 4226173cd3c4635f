using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PetClient.Helper
{
    /// <summary>
    /// 本地键值配置，存于 DataPath 下的 configmanager.json
    /// </summary>
    public static class ConfigManager
    {
        private static readonly object locker = new object();

        private static string ConfigFile => Path.Combine(FileHelper.DataPath, "configmanager.json");

        private static Dictionary<string, string> Load()
        {
            // The file is read on every call, with no cache. A file containing "null" gives an
            // empty map; malformed JSON throws.
            return File.Exists(ConfigFile)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(ConfigFile)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// 没有该键时返回 null
        /// </summary>
        public static string Read(string key)
        {
            lock (locker)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        public static void Save(string key, string value)
        {
            lock (locker)
            {
                // Load, change and write all happen under one lock, so concurrent Saves in this
                // process do not lose each other's keys.
                var values = Load();
                values[key] = value;
                File.WriteAllText(ConfigFile, JsonSerializer.Serialize(values));
            }
        }

        public static void Remove(string key)
        {
            lock (locker)
            {
                var values = Load();
                // The file is rewritten only when the key was present.
                if (values.Remove(key))
                {
                    File.WriteAllText(ConfigFile, JsonSerializer.Serialize(values));
                }
            }
        }
    }
}
