// Stand-in for Mono.Android (Android.App.Application, Activity, Service and their attributes): the launcher creates the
// Application and the main-launcher Activity and drives their lifecycle; AndroidDevice creates services.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>The app's process-wide context.</summary>
    public class Application : Context
    {
        /// <summary>The Application context (set by the launcher).</summary>
        public static Context Context { get; private set; }

        /// <summary>Called once when the app process starts.</summary>
        public virtual void OnCreate()
        {
        }

        /// <summary>Stand-in: makes this the Application context (called by the launcher before OnCreate).</summary>
        public void Attach()
        {
            Context = this;
        }
    }

    /// <summary>A screen of the app.</summary>
    public class Activity : Context
    {
        /// <summary>The intent that started the activity.</summary>
        public Intent Intent { get; set; }

        /// <summary>True after Finish.</summary>
        public bool IsFinishing { get; private set; }

        /// <summary>Called when the activity is created.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>Called when the activity becomes visible.</summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>Called when the activity comes to the front.</summary>
        protected virtual void OnResume()
        {
        }

        /// <summary>Called when the activity leaves the front.</summary>
        protected virtual void OnPause()
        {
        }

        /// <summary>Called when the activity is no longer visible.</summary>
        protected virtual void OnStop()
        {
        }

        /// <summary>Called with the answer to RequestPermissions.</summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Asks for runtime permissions; the device grants those the manifest declares.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, p => AndroidDevice.Manifest?.Permissions.Contains(p) == true ? Permission.Granted : Permission.Denied);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>The back button; by default it finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>Closes the activity.</summary>
        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                AndroidDevice.Report(GetType().Name + " finished (the app left the screen)");
            }
        }

        /// <summary>Runs the action on the main looper.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        /// <summary>Stand-in for the framework's performCreate: called by the launcher.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            AndroidDevice.CurrentActivity = this;
            OnCreate(savedInstanceState);
        }

        /// <summary>Stand-in for the framework's performStart.</summary>
        public void PerformStart() => OnStart();

        /// <summary>Stand-in for the framework's performResume.</summary>
        public void PerformResume() => OnResume();

        /// <summary>Stand-in for the framework's performPause.</summary>
        public void PerformPause() => OnPause();

        /// <summary>Stand-in for the framework's performStop.</summary>
        public void PerformStop() => OnStop();
    }

    /// <summary>A background component; AndroidDevice creates one instance per class.</summary>
    public abstract class Service : Context
    {
        /// <summary>Called once when the service is created.</summary>
        public virtual void OnCreate()
        {
        }

        /// <summary>Called on the main looper for each start request.</summary>
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        /// <summary>Called when the service is stopped.</summary>
        public virtual void OnDestroy()
        {
        }

        /// <summary>Binding; nothing binds here.</summary>
        public abstract IBinder OnBind(Intent intent);

        /// <summary>Makes the service a foreground service showing the notification.</summary>
        public void StartForeground(int id, Notification notification)
        {
            AndroidDevice.NotificationManager.Post(id, notification, true);
        }

        /// <summary>Stops the service.</summary>
        public void StopSelf() => AndroidDevice.StopService(this);
    }

    /// <summary>What Android does with a killed started service.</summary>
    public enum StartCommandResult
    {
        /// <summary>Compatibility sticky.</summary>
        StickyCompatibility = 0,
        /// <summary>Restart with a null intent.</summary>
        Sticky = 1,
        /// <summary>Don't restart.</summary>
        NotSticky = 2,
        /// <summary>Restart with the last intent.</summary>
        RedeliverIntent = 3,
    }

    /// <summary>Flags of a start request.</summary>
    [Flags]
    public enum StartCommandFlags
    {
        /// <summary>The intent is redelivered.</summary>
        Redelivery = 0x1,
        /// <summary>The start is retried.</summary>
        Retry = 0x2,
    }

    /// <summary>Declares an activity in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        /// <summary>The label.</summary>
        public string Label { get; set; }
        /// <summary>The theme.</summary>
        public string Theme { get; set; }
        /// <summary>The icon.</summary>
        public string Icon { get; set; }
        /// <summary>The Java name.</summary>
        public string Name { get; set; }
        /// <summary>Starts the app (MAIN/LAUNCHER).</summary>
        public bool MainLauncher { get; set; }
        /// <summary>Exported.</summary>
        public bool Exported { get; set; }
        /// <summary>Configuration changes handled by the activity.</summary>
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>Declares a service in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        /// <summary>Enabled.</summary>
        public bool Enabled { get; set; }
        /// <summary>Exported.</summary>
        public bool Exported { get; set; }
        /// <summary>The Java name.</summary>
        public string Name { get; set; }
        /// <summary>The foreground service type.</summary>
        public ForegroundService ForegroundServiceType { get; set; }
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose int values map to a generated enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Resource id fix-ups of library resources; the ids are final here.</summary>
    public static class ResourceIdManager
    {
        /// <summary>Nothing to update: the designer ids are used as they are.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
