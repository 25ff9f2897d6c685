// Stand-in for the Android system side of the device: activity manager (services, activity starts), package
// installer, broadcasts, status bar and storage. It reports what a person would see happen outside the app
// (another app opening, the installer, a settings screen) as one-line descriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.Host
{
    /// <summary>The one device the app runs on.</summary>
    public static class AndroidDevice
    {
        const string ApkType = "application/vnd.android.package-archive";

        static readonly object s_lock = new object();
        static readonly List<string> s_log = new List<string>();
        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> s_receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<Type, Service> s_services = new Dictionary<Type, Service>();
        static int s_startId;

        /// <summary>The installed app's manifest.</summary>
        public static AndroidManifest Manifest { get; private set; }

        /// <summary>The app's package name.</summary>
        public static string PackageName => Manifest?.PackageName ?? "app";

        /// <summary>The package manager.</summary>
        public static PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>The status bar.</summary>
        public static NotificationManager NotificationManager { get; } = new NotificationManager();

        /// <summary>The activity in front.</summary>
        public static Activity CurrentActivity { get; set; }

        /// <summary>Root folder of the device's storage (kept between runs, as a device keeps it): by default
        /// android-device under the user's local data folder (e.g. ~/.local/share/android-device).</summary>
        public static string StorageRoot { get; private set; } = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "android-device");

        /// <summary>Raised with a one-line description of each thing the device shows or does outside the app.</summary>
        public static event Action<string> Reported;

        /// <summary>Everything reported so far.</summary>
        public static IReadOnlyList<string> Log
        {
            get
            {
                lock (s_lock)
                {
                    return s_log.ToList();
                }
            }
        }

        internal static string FilesPath => System.IO.Path.Combine(StorageRoot, "data", PackageName, "files");
        internal static string CachePath => System.IO.Path.Combine(StorageRoot, "data", PackageName, "cache");
        internal static string ExternalStoragePath => System.IO.Path.Combine(StorageRoot, "sdcard");
        internal static string ExternalFilesPath => System.IO.Path.Combine(ExternalStoragePath, "Android", "data", PackageName, "files");
        internal static string ExternalCachePath => System.IO.Path.Combine(ExternalStoragePath, "Android", "data", PackageName, "cache");

        /// <summary>Installs the app: its manifest and the storage root (null keeps the default).</summary>
        public static void Boot(AndroidManifest manifest, string storageRoot)
        {
            Manifest = manifest;
            if (storageRoot != null)
            {
                StorageRoot = System.IO.Path.GetFullPath(storageRoot);
            }
            PackageManager.AddSilently(manifest.PackageName);
        }

        /// <summary>Records and raises a line of device activity.</summary>
        public static void Report(string line)
        {
            lock (s_lock)
            {
                s_log.Add(line);
            }
            Reported?.Invoke(line);
        }

        internal static Java.IO.File Directory(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        static void Post(System.Action action) => new Handler(Looper.MainLooper).Post(action);

        internal static void StartActivity(Context from, Intent intent)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            if (intent.Action == Intent.ActionView && intent.Type == ApkType)
            {
                Report("package installer opened for " + intent.Data);
                // A device shows the installer's confirmation dialog and installs only if the user
                // accepts; here the install runs on a later main-looper turn with no prompt, gated
                // only by CanInstallPackages.
                Post(() => Install(intent.Data));
            }
            else if (intent.Action == Intent.ActionMain && intent.Package != null)
            {
                // On a device the other app's activity would open and the front activity would be
                // paused; here only a line is reported and no lifecycle callback runs.
                Report(intent.Package == PackageName ? "launch " + intent.Package + " (already in front)" : "launched app " + intent.Package + " (it covers this app)");
            }
            else if (intent.Action == Android.Provider.Settings.ActionManageUnknownAppSources)
            {
                string pkg = intent.Data?.SchemeSpecificPart ?? PackageName;
                // The user always allows here, and only a screen for this app's own package
                // changes a setting; on a device the user decides.
                if (pkg == PackageName)
                {
                    PackageManager.CanInstallPackages = true;
                }
                Report("settings screen \"Install unknown apps\" for " + pkg + ": the user allows it");
            }
            else if (intent.Action == Intent.ActionView && (intent.Data?.Scheme == "http" || intent.Data?.Scheme == "https"))
            {
                Report("browser opened " + intent.Data);
            }
            else
            {
                // An intent that no activity handles would throw ActivityNotFoundException on a
                // device; here every such intent is only reported.
                Report("activity started: " + intent);
            }
        }

        static void Install(Android.Net.Uri data)
        {
            string path = data?.Scheme == "file" ? data.Path : AndroidX.Core.Content.FileProvider.GetFileForUri(data);
            var info = path == null ? null : PackageManager.GetPackageArchiveInfo(path, PackageInfoFlags.Activities);
            if (info == null)
            {
                Report("package installer: there was a problem parsing the package " + data);
            }
            else if (!PackageManager.CanInstallPackages)
            {
                Report("package installer: " + PackageName + " is not allowed to install unknown apps");
            }
            else
            {
                PackageManager.InstallPackage(info.PackageName);
            }
        }

        internal static ComponentName StartService(Intent intent, bool foreground)
        {
            Type type = intent?.ComponentType ?? Manifest?.Services.FirstOrDefault(s => s.Type != null && s.Type.FullName == intent?.Component?.ClassName)?.Type;
            bool declared = type != null && typeof(Service).IsAssignableFrom(type) &&
                            (Manifest == null || Manifest.Services.Any(s => s.Type == type));
            if (!declared)
            {
                Report("service not found: " + intent);
                return null;
            }
            Post(() =>
            {
                Service service;
                bool created = false;
                lock (s_lock)
                {
                    if (!s_services.TryGetValue(type, out service))
                    {
                        service = (Service)Activator.CreateInstance(type);
                        s_services[type] = service;
                        created = true;
                    }
                }
                if (created)
                {
                    // The foreground flag only changes this report; a device also requires the
                    // service to call startForeground within a few seconds, which nothing here
                    // checks.
                    Report("service " + type.Name + " started" + (foreground ? " (foreground)" : ""));
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++s_startId);
            });
            return new ComponentName(PackageName, type.FullName);
        }

        internal static bool StopService(Intent intent)
        {
            Service service;
            lock (s_lock)
            {
                service = intent?.ComponentType != null && s_services.TryGetValue(intent.ComponentType, out Service s) ? s : null;
            }
            return service != null && StopService(service);
        }

        internal static bool StopService(Service service)
        {
            lock (s_lock)
            {
                if (!s_services.Remove(service.GetType()))
                {
                    return false;
                }
            }
            Post(() =>
            {
                Report("service " + service.GetType().Name + " stopped");
                service.OnDestroy();
            });
            return true;
        }

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (s_lock)
            {
                s_receivers.Add((context, receiver, filter));
            }
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (s_lock)
            {
                s_receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        internal static void SendBroadcast(Intent intent)
        {
            List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            lock (s_lock)
            {
                targets = s_receivers.Where(r => r.Filter.Matches(intent)).ToList();
            }
            foreach (var target in targets)
            {
                Post(() =>
                {
                    bool stillRegistered;
                    lock (s_lock)
                    {
                        stillRegistered = s_receivers.Any(r => r.Receiver == target.Receiver);
                    }
                    if (stillRegistered)
                    {
                        target.Receiver.OnReceive(target.Context, intent);
                    }
                });
            }
        }
    }
}
