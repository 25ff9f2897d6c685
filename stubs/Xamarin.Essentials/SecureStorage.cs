// Stand-in for Xamarin.Essentials (SecureStorage): key/value pairs kept in securestorage.json under
// FileSystem.AppDataDirectory (plain JSON, not encrypted).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Stores small secrets for the app.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string StorePath
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "securestorage.json"); }
        }

        /// <summary>
        /// Returns the value stored under the key, or null.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                string path = StorePath;
                if (!File.Exists(path))
                {
                    return Task.FromResult<string>(null);
                }

                var values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                return Task.FromResult(values != null && values.TryGetValue(key, out string value) ? value : null);
            }
        }

        /// <summary>
        /// Removes every stored value.
        /// </summary>
        public static void RemoveAll()
        {
            lock (Gate)
            {
                File.Delete(StorePath);
            }
        }
    }
}
