// Stand-in for Xamarin.Essentials.SecureStorage: the served package throws off a phone. The values are kept in
// one JSON file under LocalApplicationData, so a new XDG_DATA_HOME is a new install.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object fileLock = new object();

        static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SecureStorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (fileLock)
            {
                return Task.FromResult(read().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (fileLock)
            {
                var values = read();
                values[key] = value;
                write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (fileLock)
            {
                var values = read();
                var removed = values.Remove(key);
                write(values);
                return removed;
            }
        }

        static Dictionary<string, string> read() =>
            File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        static void write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // Values are written as plain JSON, where Essentials encrypts them with an Android
            // Keystore key or keeps them in the iOS Keychain.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }
}
