// Stand-in for Mono.Android (Android.Content.PM): the package manager keeps the set of installed packages; an APK file's
// package name is its file name without ".apk" (e.g. com.example.app.apk holds com.example.app).
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Content.PM
{
    /// <summary>Installed packages and APK files.</summary>
    public class PackageManager : Java.Lang.Object
    {
        readonly HashSet<string> _installed = new HashSet<string>(StringComparer.Ordinal);
        readonly object _lock = new object();

        /// <summary>The launch intent of an installed package, or null when it isn't installed.</summary>
        public virtual Intent GetLaunchIntentForPackage(string packageName)
        {
            if (!IsInstalled(packageName))
            {
                return null;
            }
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
            intent.Flags = ActivityFlags.NewTask;
            return intent;
        }

        /// <summary>Reads an APK file: its package is the file name without ".apk"; null when the file is missing or the
        /// name is not a package name.</summary>
        public virtual PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags)
        {
            if (string.IsNullOrEmpty(archiveFilePath) || !System.IO.File.Exists(archiveFilePath))
            {
                return null;
            }
            string name = System.IO.Path.GetFileName(archiveFilePath);
            if (name.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - 4);
            }
            return name.Contains('.') && !name.StartsWith('.') && !name.EndsWith('.') ? new PackageInfo { PackageName = name } : null;
        }

        /// <summary>Whether the user allowed this app to install packages ("install unknown apps").</summary>
        public virtual bool CanRequestPackageInstalls() => CanInstallPackages;

        /// <summary>Stand-in: the "install unknown apps" setting of this app; the settings screen turns it on.</summary>
        public bool CanInstallPackages { get; set; }

        /// <summary>Stand-in: true when the package is installed.</summary>
        public bool IsInstalled(string packageName)
        {
            lock (_lock)
            {
                return packageName != null && _installed.Contains(packageName);
            }
        }

        /// <summary>Stand-in: the installed packages.</summary>
        public IReadOnlyCollection<string> InstalledPackages
        {
            get
            {
                lock (_lock)
                {
                    return new List<string>(_installed);
                }
            }
        }

        /// <summary>Stand-in: installs (or reinstalls) a package and sends the package broadcasts.</summary>
        public void InstallPackage(string packageName)
        {
            bool replacing;
            lock (_lock)
            {
                replacing = !_installed.Add(packageName);
            }
            AndroidDevice.Report((replacing ? "reinstalled package " : "installed package ") + packageName);
            var data = Android.Net.Uri.Parse("package:" + packageName);
            AndroidDevice.SendBroadcast(new Intent(Intent.ActionPackageAdded).SetData(data).PutExtra("android.intent.extra.REPLACING", replacing));
            if (replacing)
            {
                AndroidDevice.SendBroadcast(new Intent(Intent.ActionPackageReplaced).SetData(data));
            }
        }

        internal void AddSilently(string packageName)
        {
            lock (_lock)
            {
                _installed.Add(packageName);
            }
        }
    }

    /// <summary>Facts about a package.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        /// <summary>The package name.</summary>
        public string PackageName { get; set; }
    }

    /// <summary>What GetPackageInfo/GetPackageArchiveInfo should read.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
        /// <summary>The activities.</summary>
        Activities = 0x1,
        /// <summary>The services.</summary>
        Services = 0x4,
        /// <summary>The requested permissions.</summary>
        Permissions = 0x1000,
    }

    /// <summary>Foreground service types.</summary>
    [Flags]
    public enum ForegroundService
    {
        /// <summary>No type.</summary>
        None = 0,
        /// <summary>Data sync.</summary>
        TypeDataSync = 0x1,
        /// <summary>Media playback.</summary>
        TypeMediaPlayback = 0x2,
        /// <summary>Location.</summary>
        TypeLocation = 0x8,
        /// <summary>Camera.</summary>
        TypeCamera = 0x40,
    }

    /// <summary>Configuration changes an activity handles itself.</summary>
    [Flags]
    public enum ConfigChanges
    {
        /// <summary>Locale.</summary>
        Locale = 0x4,
        /// <summary>Keyboard.</summary>
        Keyboard = 0x10,
        /// <summary>Keyboard hidden.</summary>
        KeyboardHidden = 0x20,
        /// <summary>Orientation.</summary>
        Orientation = 0x80,
        /// <summary>Screen layout.</summary>
        ScreenLayout = 0x100,
        /// <summary>UI mode.</summary>
        UiMode = 0x200,
        /// <summary>Screen size.</summary>
        ScreenSize = 0x400,
        /// <summary>Smallest screen size.</summary>
        SmallestScreenSize = 0x800,
        /// <summary>Density.</summary>
        Density = 0x1000,
    }

    /// <summary>A permission request result.</summary>
    public enum Permission
    {
        /// <summary>Denied.</summary>
        Denied = -1,
        /// <summary>Granted.</summary>
        Granted = 0,
    }
}
