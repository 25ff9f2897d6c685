/*
 * Installs APK files through the system package installer and launches installed apps, serving as
 * the Xamarin.Forms dependency behind IApkInstaller. InstallApk reads the package name out of the
 * archive and registers a PackageInstallReceiver for package broadcasts. It then hands the file to
 * the installer through a FileProvider content URI. When a broadcast names that package, the
 * receiver launches the app, calls the caller's callback and unregisters itself.
 * RequestPermissions opens the unknown-sources settings screen when this app may not yet request
 * installs.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;
using PelvoFen.Interface;
using Java.IO;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(PelvoFen.Droid.Classes.ApkInstaller))]
namespace PelvoFen.Droid.Classes
{
    public class ApkInstaller : IApkInstaller
    {
        private Action _onInstallComplete;
        private PackageInstallReceiver _installReceiver;
        private string _expectedPackageName;

        /// <summary>
        /// Returns false when the package has no launch intent, because it is not installed or has
        /// no launcher activity, or when starting it throws.
        /// </summary>
        public Task<bool> LaunchApp(string packageName)
        {
            try
            {
                var context = Application.Context;
                var pm = context.PackageManager;
                var launchIntent = pm.GetLaunchIntentForPackage(packageName);

                if (launchIntent != null)
                {
                    // NewTask is needed because the activity is started from the application
                    // context, not from an activity.
                    launchIntent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(launchIntent);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                return Task.FromResult(false); ;
            }
        }

        public void InstallApk(string apkFilePath)
        {
            InstallApk(apkFilePath, null);
        }

        /// <summary>
        /// If the file is missing, nothing is registered and the installer is not shown, so the
        /// callback is never called.
        /// </summary>
        public void InstallApk(string apkFilePath, Action onInstallComplete)
        {
            var context = Android.App.Application.Context;
            var file = new Java.IO.File(apkFilePath);

            if (!file.Exists())
            {
                System.Console.WriteLine("APK file not found.");
                return;
            }

            // Determine package name for detection
            var pm = context.PackageManager;
            // Parses the archive without installing it. An unreadable file gives no package name,
            // so no receiver is registered; the installer still opens, but nothing is launched or
            // called back afterwards.
            var packageInfo = pm?.GetPackageArchiveInfo(apkFilePath, PackageInfoFlags.Activities);
            var packageName = packageInfo?.PackageName;

            // Setup receiver if package name is known
            if (!string.IsNullOrEmpty(packageName))
            {
                // Runs on the install broadcast: it launches the package just installed, and then
                // calls the caller's callback.
                Action launchAction = () =>
                {
                    // LAUNCH THE APP HERE
                    LaunchApp(packageName);
                    onInstallComplete?.Invoke();
                };
                // Each call replaces this field, and an earlier receiver stays registered until
                // its own package broadcast arrives.
                _installReceiver = new PackageInstallReceiver(launchAction, packageName);

                var filter = new IntentFilter();
                filter.AddAction(Intent.ActionPackageAdded);
                filter.AddAction(Intent.ActionPackageReplaced);
                filter.AddAction(Intent.ActionPackageChanged);
                filter.AddAction(Intent.ActionPackageInstall);
                // Package broadcasts carry a data URI such as package:com.example.app, so the
                // filter needs this scheme to match them.
                filter.AddDataScheme("package");

                context.RegisterReceiver(_installReceiver, filter);
            }

            // The authority must equal the provider declared in the manifest, such as
            // com.example.app.fileprovider for app com.example.app, and the file must lie under a
            // path that provider exposes.
            var apkUri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file);

            var installIntent = new Intent(Intent.ActionView);
            installIntent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
            installIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            installIntent.AddFlags(ActivityFlags.NewTask);

            context.StartActivity(installIntent);
        }

        /// <summary>
        /// Returns true whether or not installs are already allowed, so the result does not mean
        /// permission is held.
        /// </summary>
        public bool RequestPermissions()
        {
            var context = Android.App.Application.Context;
            var pm = context.PackageManager;
            var canRequest = pm.CanRequestPackageInstalls();
            if (!canRequest)
            {
                var settingsIntent = new Intent(Android.Provider.Settings.ActionManageUnknownAppSources)
                    .SetData(Android.Net.Uri.Parse("package:" + context.PackageName))
                    .AddFlags(ActivityFlags.NewTask);
                context.StartActivity(settingsIntent);
            }
            return true;
        }

        public class PackageInstallReceiver : BroadcastReceiver
        {
            private readonly Action _onInstallComplete;
            private readonly string _expectedPackageName;

            public PackageInstallReceiver(Action onInstallComplete, string expectedPackageName)
            {
                _onInstallComplete = onInstallComplete;
                _expectedPackageName = expectedPackageName;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent?.Action;
                if (action == Intent.ActionPackageAdded ||
                    action == Intent.ActionPackageReplaced ||
                    action == Intent.ActionPackageChanged)
                {
                    // For package:com.example.app this yields com.example.app, which is compared
                    // exactly with the name read from the APK.
                    var installedPackage = intent?.Data?.SchemeSpecificPart;
                    if (installedPackage == _expectedPackageName)
                    {
                        _onInstallComplete?.Invoke();
                        // Unregistering after the callback limits the launch to one run per
                        // install; any exception from unregistering is swallowed.
                        try
                        {
                            if (context == null)
                            {
                            }
                            else
                            {
                                context.UnregisterReceiver(this);
                            }
                        }
                        catch (Exception)
                        { 
                        }
                    }
                }
            }
        }
    }
}
