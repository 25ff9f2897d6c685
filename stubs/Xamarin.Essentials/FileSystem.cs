// Stand-in for Xamarin.Essentials (FileSystem): the app's data folder on this machine.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Folders the app may write to.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// The app's private data folder: the activity's files folder on the device, else PELVOFEN_DATA_DIR if set,
        /// else PelvoFen under the user's local data folder (e.g. ~/.local/share/PelvoFen). It is created if missing.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                string path = Platform.CurrentActivity?.FilesDir.AbsolutePath ?? Environment.GetEnvironmentVariable("PELVOFEN_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PelvoFen");
                }

                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
