// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the phone's preference store.
// Here it keeps the key/value pairs in settings.json in the app data folder (ONTHEGO_DATA_DIR,
// read on each access), so they survive a restart of the app.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// The library's ISettings also has Remove and Clear; this stub has only these two members,
        /// so a key is removed here only by storing null.
        /// </summary>
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        private readonly object gate = new object();

        /// <summary>ONTHEGO_DATA_DIR/settings.json, or LocalApplicationData/OnTheGo/settings.json when unset.</summary>
        public static string FilePath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ONTHEGO_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OnTheGo");
                return Path.Combine(dir, "settings.json");
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            lock (gate)
            {
                var values = Load(FilePath);
                if (!values.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
                    return defaultValue;
                return token.ToObject<T>();
            }
        }

        /// <summary>A null value removes the key.</summary>
        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (gate)
            {
                var path = FilePath;
                var values = Load(path);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        private static Dictionary<string, JToken> Load(string path)
        {
            if (!File.Exists(path))
                return new Dictionary<string, JToken>();
            return JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path))
                ?? new Dictionary<string, JToken>();
        }
    }
}
