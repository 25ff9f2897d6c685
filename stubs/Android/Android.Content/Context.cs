// Stand-in for Mono.Android (Android.Content.Context, BroadcastReceiver, ComponentName): every context of the app shares
// the one device in Android.Host.AndroidDevice (packages, services, receivers, notifications, storage).
using Android.Content.PM;
using Android.Host;

namespace Android.Content
{
    /// <summary>The app's view of the device.</summary>
    public abstract class Context : Java.Lang.Object
    {
        /// <summary>Name for GetSystemService returning the NotificationManager.</summary>
        public const string NotificationService = "notification";

        /// <summary>The app's package name (from the manifest).</summary>
        public virtual string PackageName => AndroidDevice.PackageName;

        /// <summary>The device's package manager.</summary>
        public virtual PackageManager PackageManager => AndroidDevice.PackageManager;

        /// <summary>The Application context.</summary>
        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>The app's private files directory.</summary>
        public virtual Java.IO.File FilesDir => AndroidDevice.Directory(AndroidDevice.FilesPath);

        /// <summary>The app's private cache directory.</summary>
        public virtual Java.IO.File CacheDir => AndroidDevice.Directory(AndroidDevice.CachePath);

        /// <summary>The app's directory on shared storage, or a typed subdirectory of it.</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type) => AndroidDevice.Directory(
            type == null ? AndroidDevice.ExternalFilesPath : System.IO.Path.Combine(AndroidDevice.ExternalFilesPath, type));

        /// <summary>Starts an activity; the device reports what it shows.</summary>
        public virtual void StartActivity(Intent intent) => AndroidDevice.StartActivity(this, intent);

        /// <summary>Starts (or sends a command to) a service of the app.</summary>
        public virtual ComponentName StartService(Intent service) => AndroidDevice.StartService(service, false);

        /// <summary>Starts a service that must call StartForeground.</summary>
        public virtual ComponentName StartForegroundService(Intent service) => AndroidDevice.StartService(service, true);

        /// <summary>Stops a running service; true when one was running.</summary>
        public virtual bool StopService(Intent service) => AndroidDevice.StopService(service);

        /// <summary>Registers a receiver for broadcasts matching the filter.</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AndroidDevice.RegisterReceiver(this, receiver, filter);
            return null;
        }

        /// <summary>Removes a registered receiver.</summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => AndroidDevice.UnregisterReceiver(receiver);

        /// <summary>Sends a broadcast to the matching receivers.</summary>
        public virtual void SendBroadcast(Intent intent) => AndroidDevice.SendBroadcast(intent);

        /// <summary>A system service by name (only "notification" exists).</summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? AndroidDevice.NotificationManager : null;
    }

    /// <summary>Receives broadcasts.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        /// <summary>Called on the main looper with a matching broadcast.</summary>
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Names an app component (package and class).</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>Creates a component name.</summary>
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        /// <summary>The package.</summary>
        public string PackageName { get; }

        /// <summary>The class name.</summary>
        public string ClassName { get; }

        /// <inheritdoc/>
        public override string ToString() => PackageName + "/" + ClassName;
    }
}
