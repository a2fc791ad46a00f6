// Stand-in for Plugin.Settings: the app's key/value settings, kept in a JSON file so they survive
// a restart as on a phone. The file is QUAVODOR_SETTINGS, else QuavoDor/settings.json under the
// user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// This stub's settings interface has only string and int overloads, with no file name
    /// argument, unlike Plugin.Settings, whose interface also handles bool, long, double, decimal,
    /// Guid and DateTime values and takes an optional file name.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, int value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly object _lock = new object();

        static string FilePath => Environment.GetEnvironmentVariable("QUAVODOR_SETTINGS") is string path && path.Length > 0
            ? path
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuavoDor", "settings.json");

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            var value = GetValueOrDefault(key, (string)null);
            return value != null && int.TryParse(value, out var number) ? number : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = value;
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, int value) => AddOrUpdateValue(key, value.ToString());

        static Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }
    }
}
