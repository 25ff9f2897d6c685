// Stand-in for Xamarin.Essentials: the host's side of the device. The console screen gives the camera its next
// file, switches the network and shows what the device does; nothing in the app uses this namespace.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials.StandIn
{
    /// <summary>
    /// What the host (the console screen) does to the device, and what the device shows it.
    /// </summary>
    public static class DeviceHost
    {
        private static readonly object Gate = new object();
        private static readonly Queue<string> Files = new Queue<string>();
        private static readonly List<string> Urls = new List<string>();

        /// <summary>
        /// Raised with one line of text whenever the device does something a user would see.
        /// </summary>
        public static event Action<string> Activity;

        /// <summary>
        /// The app version AppInfo.VersionString reports (at start, env PELVOFEN_APP_VERSION); null means the entry
        /// assembly's version.
        /// </summary>
        public static string VersionString { get; set; } = Environment.GetEnvironmentVariable("PELVOFEN_APP_VERSION");

        /// <summary>
        /// Every address Browser.OpenAsync was asked to open, oldest first.
        /// </summary>
        public static IReadOnlyList<string> OpenedUrls
        {
            get
            {
                lock (Gate)
                {
                    return Urls.ToArray();
                }
            }
        }

        /// <summary>
        /// Queues an existing file as the next photo or video the camera (MediaPicker or CameraView) returns.
        /// </summary>
        public static void EnqueueFile(string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("No such file: " + fullPath, fullPath);
            }

            lock (Gate)
            {
                Files.Enqueue(fullPath);
            }
        }

        /// <summary>
        /// Takes the next queued file, if any.
        /// </summary>
        public static bool TryTakeFile(out string path)
        {
            lock (Gate)
            {
                return Files.TryDequeue(out path);
            }
        }

        /// <summary>
        /// Sets the network access; Connectivity.ConnectivityChanged is raised when it changes.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            Connectivity.SetNetworkAccess(access);
        }

        /// <summary>
        /// Raises Activity with the text; other stand-ins (e.g. the camera view) report through this.
        /// </summary>
        public static void ReportActivity(string text)
        {
            Activity?.Invoke(text);
        }

        internal static void AddOpenedUrl(string url)
        {
            lock (Gate)
            {
                Urls.Add(url);
            }
        }
    }
}
