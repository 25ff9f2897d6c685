// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity): no renderer exists; Init installs the
// headless platform services and LoadApplication hands the Application to HeadlessPlatform, which plays the
// renderer's part for pages (IsPlatformEnabled, Appearing/Disappearing, Shell content, dialogs, back button).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Starts Xamarin.Forms on the device.</summary>
    public static class Forms
    {
        /// <summary>True after Init.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>The context passed to Init.</summary>
        public static Context Context { get; private set; }

        /// <summary>Installs the platform services: main thread, timers, ticker, named sizes, system styles.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            // The XAML assembly registers the resource loader style sheets are read with; it must be loaded
            // before DependencyService first looks through the loaded assemblies.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Xamarin.Forms.Xaml.Extensions).TypeHandle);
            NetworkActivity.Start();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity that hosts a Forms Application.</summary>
    public class FormsAppCompatActivity : Activity
    {
        Application _application;
        bool _started;
        bool _paused;

        /// <summary>Creates the activity.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Shows the application's MainPage on this activity.</summary>
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            }
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            HeadlessPlatform.Attach(application, this);
        }

        /// <summary>Sends the application's OnStart the first time.</summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        /// <summary>Sends OnResume after a pause.</summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _paused)
            {
                _paused = false;
                _application.SendResume();
            }
        }

        /// <summary>Sends OnSleep.</summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (_application != null && !_paused)
            {
                _paused = true;
                _application.SendSleep();
            }
        }

        /// <summary>Gives the back button to the pages first; finishes the activity when none takes it.</summary>
        public override void OnBackPressed()
        {
            if (!HeadlessPlatform.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
