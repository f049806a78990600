// Stand-in for Plugin.Settings: CrossSettings.Current keeps its values in
// $CYRETO_DATA_DIR/settings.json (default <LocalApplicationData>/CyreTo), read and written on every
// call.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();

        /// <summary>
        /// Stores only strings and offers no Remove, Clear, Contains or file-name argument, which
        /// Plugin.Settings' ISettings has; values sit in a JSON file, not Android's shared
        /// preferences.
        /// </summary>
        private sealed class JsonFileSettings : ISettings
        {
            private readonly object _lock = new object();

            public bool AddOrUpdateValue(string key, string value)
            {
                lock (_lock)
                {
                    var values = Read();
                    values[key] = value;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                    return true;
                }
            }

            public string GetValueOrDefault(string key, string defaultValue)
            {
                lock (_lock)
                {
                    return Read().TryGetValue(key, out var value) ? value : defaultValue;
                }
            }

            private static Dictionary<string, string> Read()
            {
                return File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
            }

            private static string FilePath
            {
                get
                {
                    var dataDir = Environment.GetEnvironmentVariable("CYRETO_DATA_DIR");

                    if (string.IsNullOrEmpty(dataDir))
                    {
                        dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyreTo");
                    }

                    return Path.Combine(dataDir, "settings.json");
                }
            }
        }
    }
}
