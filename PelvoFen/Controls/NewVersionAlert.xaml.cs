/*
 * A content view that checks whether a newer build of a listed app is available and asks its host
 * to show or hide it. Start, BindPage and each timer tick through Refresh all lead to
 * CheckVersion, which fetches the app list, compares the running version with the listed one, sets
 * VersionText and reports visibility through the ShowControl callback. Tapping update opens an
 * installer package through the platform IApkInstaller service. Stop uses the timer that Start
 * creates, so Start must run first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Interface;
using PelvoFen.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVersionAlert : ContentView
    {
        public Command UpdateCommand { get; set; }

        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        private static AppHelper AppHelper = new AppHelper();

        public static readonly BindableProperty RefreshIntervalProperty =
            BindableProperty.Create(nameof(RefreshInterval), typeof(int), typeof(NewVersionAlert),
                default(int), BindingMode.TwoWay, null, null);

        public int RefreshInterval
        {
            get => (int)GetValue(RefreshIntervalProperty);
            set => SetValue(RefreshIntervalProperty, value);
        }

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(NewVersionAlert),
                default(string), BindingMode.TwoWay, propertyChanged: OnNameChanged);

        private static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public string Name {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public static readonly BindableProperty ShowControlProperty =
            BindableProperty.Create(nameof(ShowControl), typeof(Action<object, bool>), typeof(NewVersionAlert),
                default(Action<object, bool>), BindingMode.TwoWay, null, null);

        /// <summary>
        /// The host gets this control as sender and true to show or false to hide; if no callback
        /// is set, ShowPanel does nothing.
        /// </summary>
        public Action<object, bool> ShowControl
        {
            get => (Action<object, bool>)GetValue(ShowControlProperty);
            set => SetValue(ShowControlProperty, value);
        }

        private string versionText;
        /// <summary>
        /// Backed by a plain field rather than a BindableProperty, so the setter raises change
        /// notification itself for the XAML bindings.
        /// </summary>
        public string VersionText {
            get => versionText;
            set
            {
                versionText = value;
                OnPropertyChanged("VersionText");
            }
        }

        private IApkInstaller _installer; 
        public NewVersionAlert()
        {
            // The command is created before InitializeComponent, so it already exists when the
            // XAML loads; the property raises no change notification if it is replaced later.
            UpdateCommand = new Command(UpdateTapped);
            InitializeComponent();
            _installer = DependencyService.Get<IApkInstaller>();
        }

        private BackgroundTimer BackgroundTimer;

        public async void Start()
        {
            // The timer is built only once, so changes to Name or RefreshInterval after the first
            // Start have no effect.
            if (BackgroundTimer == null)
            {
                BackgroundTimer = new BackgroundTimer(
                    Name, RefreshInterval, Refresh);
            }

            BackgroundTimer.Start();
            // Checks right away instead of waiting for the first timer tick.
            await CheckVersion();
        }

        public void Stop()
        {
            BackgroundTimer.Stop();
        }

        public async Task BindPage()
        {
            await CheckVersion();
        }

        public async void Refresh(TimeSpan elapsed)
        {
            await CheckVersion();
        }

        void ShowPanel(bool showPanel)
        {
            ShowControl?.Invoke(this, showPanel);
        }

        private async Task CheckVersion()
        {
            var apps = await AppHelper.GetApps();
            // Only the first entry with this exact appName is used; with no match the panel is
            // hidden.
            var app = apps.FirstOrDefault(x => x.app.appName == "Time Study App");
            if (app == null)
            {
                ShowPanel(false);
                return;
            }
            // Both version strings are compared part by part; if either cannot be read, the panel
            // keeps its previous state.
            Version currentVersion = ParseVersion(AppInfo.VersionString);
            Version availableVersion = ParseVersion(app.app.versionNumber);
            if (currentVersion == null || availableVersion == null)
            {
                return;
            }

           
            // Version compares its parts as numbers, so 1.10 is newer than 1.9, and 1.2 is older
            // than 1.2.0 because a missing part counts as lower.
            if (currentVersion < availableVersion)
            {
                var label = LocalizationHelper.LocalizationText("NewVersionLabel");
                // With availableVersion 2.5 the text is the label, a space, then "2.5".
                VersionText = label + " " + availableVersion.ToString();
                ShowPanel(true);
                
            }
            else
            {
                ShowPanel(false);
            }
           
        }

        private static Version ParseVersion(string text)
        {
            // A null string becomes "0" and then "0.0". A bare number such as "3" becomes "3.0"
            // because Version.TryParse needs at least two parts. Text that still fails to parse
            // gives null.
            text = text ?? "0";
            return Version.TryParse(text.Contains(".") ? text : text + ".0", out var version) ? version : null;
        }

        private void UpdateTapped(object parameters)
        {
            // Opens the installer by a fixed package identifier through the service resolved in
            // the constructor.
            _installer.LaunchApp("com.bravario.dpkinstaller");
        }
    }
}
