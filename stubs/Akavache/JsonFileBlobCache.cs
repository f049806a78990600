// Stand-in for Akavache's persistent blob cache: one JSON file per key under
// $CYRETO_DATA_DIR/akavache/ (default <LocalApplicationData>/CyreTo) holding the value, serialised
// by Json.NET, and its absolute expiry. The folder is looked up on every call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    /// <summary>
    /// Each key is kept as its own JSON file, whereas Akavache's LocalMachine cache keeps its
    /// entries in a SQLite database.
    /// </summary>
    internal sealed class JsonFileBlobCache : IBlobCache
    {
        private readonly object _lock = new object();

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            try
            {
                var entry = new JObject
                {
                    ["expires"] = absoluteExpiration?.UtcTicks,
                    ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, JsonSerializer.CreateDefault())
                };

                lock (_lock)
                {
                    var path = PathOf(key);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, entry.ToString(Formatting.None));
                }

                return Observable.Return(Unit.Default);
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }
        }

        public IObservable<T> GetObject<T>(string key)
        {
            try
            {
                JObject entry;

                lock (_lock)
                {
                    var path = PathOf(key);

                    if (!File.Exists(path))
                    {
                        return Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' is not in the cache."));
                    }

                    using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                    {
                        entry = JObject.Load(reader);
                    }

                    var expires = (long?)entry["expires"];

                    if (expires.HasValue && expires.Value <= DateTimeOffset.UtcNow.UtcTicks)
                    {
                        File.Delete(path);
                        return Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' has expired."));
                    }
                }

                return Observable.Return(entry["value"].ToObject<T>(JsonSerializer.CreateDefault()));
            }
            catch (Exception ex)
            {
                return Observable.Throw<T>(ex);
            }
        }

        private static string PathOf(string key)
        {
            var dataDir = Environment.GetEnvironmentVariable("CYRETO_DATA_DIR");

            if (string.IsNullOrEmpty(dataDir))
            {
                dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyreTo");
            }

            return Path.Combine(dataDir, "akavache", Uri.EscapeDataString(key) + ".json");
        }
    }
}
