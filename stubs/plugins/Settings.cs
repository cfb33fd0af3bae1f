// Stand-in for Xam.Plugins.Settings (not served here): a key/value store kept in a JSON file, so
// what the app saves survives a restart. The file is TELTEBEX_SETTINGS when that is set, else
// settings.json in the user's local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string values are handled here, with no file name argument. The library's ISettings
    /// also has overloads for other value types and an optional file name.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
        void Remove(string key);
        bool Contains(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings current;

        public static ISettings Current => current ?? (current = new FileSettings(DefaultPath()));

        static string DefaultPath()
        {
            var path = Environment.GetEnvironmentVariable("TELTEBEX_SETTINGS");
            if (!string.IsNullOrEmpty(path)) return path;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "telteBex", "settings.json");
        }
    }

    public class FileSettings : ISettings
    {
        readonly string path;
        readonly object gate = new object();

        public FileSettings(string path)
        {
            this.path = path;
        }

        Dictionary<string, string> Read()
        {
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(values));
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (gate) return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (gate)
            {
                var values = Read();
                if (values.Remove(key)) Write(values);
            }
        }

        public bool Contains(string key)
        {
            lock (gate) return Read().ContainsKey(key);
        }
    }
}
