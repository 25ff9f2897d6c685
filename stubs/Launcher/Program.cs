// Stand-in for the Android host's part (zygote and ActivityThread): loads the head assembly, reads its manifest (merged
// with the [Activity]/[Service] attributes), creates the Application context, starts the MainLauncher activity as
// Android does (OnCreate(null), OnStart, OnResume), starts the console screen on standard input and runs the main
// looper until `quit` or the end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    /// <summary>Entry point.</summary>
    public static class Program
    {
        const string Usage = "usage: Launcher [--assembly <head.dll>] [--manifest <AndroidManifest.xml>] [--device-dir <dir>] " +
                             "[--settle-ms <ms>] [--installed <package>]...";

        /// <summary>Runs the app; exits 0 after `quit` or the end of input.</summary>
        public static int Main(string[] args)
        {
            string assemblyPath = null;
            string manifestPath = null;
            string deviceDir = null;
            int settleMs = 10000;
            var installed = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--assembly": assemblyPath = value; i++; break;
                    case "--manifest": manifestPath = value; i++; break;
                    case "--device-dir": deviceDir = value; i++; break;
                    case "--settle-ms": settleMs = int.Parse(value ?? "10000"); i++; break;
                    case "--installed": installed.Add(value); i++; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            string head = Path.Combine(RepoRoot() ?? ".", "PelvoFen.Droid");
            assemblyPath = Path.GetFullPath(assemblyPath ?? Path.Combine(head, "bin", "Debug", "net10.0", "PelvoFen.Droid.dll"));
            manifestPath ??= new[] { Path.Combine(Path.GetDirectoryName(assemblyPath), "AndroidManifest.xml"), Path.Combine(head, "Properties", "AndroidManifest.xml") }
                .FirstOrDefault(File.Exists);
            if (!File.Exists(assemblyPath) || manifestPath == null)
            {
                Console.Error.WriteLine("missing " + (!File.Exists(assemblyPath) ? assemblyPath : "AndroidManifest.xml") + "\n" + Usage);
                return 2;
            }

            // The head's dependencies (shared app, packages, other stand-ins) sit beside it.
            string headDir = Path.GetDirectoryName(assemblyPath);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                string candidate = Path.Combine(headDir, name.Name + ".dll");
                return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
            };
            Assembly app = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyPath);

            AndroidManifest manifest = AndroidManifest.Load(manifestPath);
            manifest.AddComponentsFrom(app);
            AndroidDevice.Boot(manifest, deviceDir);
            foreach (string package in installed)
            {
                AndroidDevice.PackageManager.InstallPackage(package);
            }
            ManifestComponent main = manifest.Activities.FirstOrDefault(a => a.MainLauncher && a.Type != null);
            if (main == null)
            {
                Console.Error.WriteLine("no [Activity(MainLauncher = true)] in " + assemblyPath);
                return 2;
            }

            // A device always has a locale: a host without one (LANG=C) gets the tablet's en-US.
            if (CultureInfo.CurrentCulture.Name.Length == 0)
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            }
            Looper.PrepareMainLooper();
            ConsoleScreen.Start(Console.In, Console.Out, Console.IsInputRedirected).SettleTimeoutMs = settleMs;
            new Handler(Looper.MainLooper).Post(() =>
            {
                Application application = CreateApplication(manifest, app);
                application.Attach();
                application.OnCreate();
                var activity = (Activity)Activator.CreateInstance(main.Type);
                activity.Intent = AndroidDevice.PackageManager.GetLaunchIntentForPackage(manifest.PackageName);
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            Looper.Loop();
            return 0;
        }

        static Application CreateApplication(AndroidManifest manifest, Assembly app)
        {
            // Android creates exactly the Application class the manifest names and stops the app
            // if that class is missing. This stub instead takes any type whose full name matches
            // ignoring case, or whose simple name ends the manifest name. When nothing matches, it
            // falls back to a plain Application.
            Type type = manifest.ApplicationName == null ? null : app.GetTypes().FirstOrDefault(t =>
                typeof(Application).IsAssignableFrom(t) &&
                (string.Equals(t.FullName, manifest.ApplicationName, StringComparison.OrdinalIgnoreCase) || manifest.ApplicationName.EndsWith("." + t.Name, StringComparison.Ordinal)));
            return type == null ? new Application() : (Application)Activator.CreateInstance(type);
        }

        static string RepoRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "PelvoFen.Droid")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }
    }
}
