// Stand-in for the Xam.Plugins.Settings plug-in (Plugin.Settings), which NuGet does not serve here:
// only the members the app calls. Values are kept as key=value lines in a file in the app's local
// data folder, so they outlast the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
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
        static readonly object locker = new object();

        static string FilePath(string fileName)
        {
            // Each fileName gets its own file, named after it with a .properties ending
            // (settings.properties when null); the plug-in itself keeps values in each platform's
            // preference store, such as SharedPreferences on Android or NSUserDefaults on iOS, not
            // in a file of its own.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), (fileName ?? "settings") + ".properties");
        }

        static Dictionary<string, string> Read(string fileName)
        {
            var path = FilePath(fileName);
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return File.ReadAllLines(path).Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }

        static string Get(string key, string fileName)
        {
            lock (locker)
            {
                return Read(fileName).TryGetValue(key, out var value) ? value : null;
            }
        }

        static bool Set(string key, string value, string fileName)
        {
            lock (locker)
            {
                var values = Read(fileName);
                values[key] = value;
                File.WriteAllLines(FilePath(fileName), values.Select(pair => pair.Key + "=" + pair.Value));
                return true;
            }
        }

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null)
        {
            return int.TryParse(Get(key, fileName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            return bool.TryParse(Get(key, fileName), out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, int value, string fileName = null)
        {
            return Set(key, value.ToString(CultureInfo.InvariantCulture), fileName);
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            return Set(key, value.ToString(), fileName);
        }
    }
}
