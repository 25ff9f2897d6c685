/*
 * Runs the app's shell menu: it signs the user out, opens the store listing, launches the separate
 * installer app, and downloads a new installer APK from S3. The constructor resolves the platform
 * APK installer service, which every install-related handler later uses. The installer-update tap
 * checks install permission, then calls DownloadAPKFromAWS, which looks up the app record for S3
 * credentials and bucket, saves the object to app storage and passes the file to the installer.
 * While that runs, AnimateButtonText cycles the menu item's text until a token is cancelled, and
 * the shared _isUpdating flag makes overlapping download calls return at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using PelvoFen.Helpers;
using PelvoFen.Interface;
using PelvoFen.Models;
using PelvoFen.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen
{
    public partial class AppShell : Shell
    {

        /// <summary>
        /// Static, so all shell instances share one helper of each kind.
        /// </summary>
        private static AWSHelper AWSHelper = new AWSHelper();
        private static SettingsHelper SettingsHelper = new SettingsHelper();
        private IApkInstaller _installer;
        private bool _isUpdating;
                
        public AppShell()
        {
            InitializeComponent();

            _installer = DependencyService.Get<IApkInstaller>();

            //Get settings
            GetSettings();
        }

        /// <summary>
        /// Declared async void so the constructor can start it without awaiting it, which means its
        /// exceptions never reach the constructor.
        /// </summary>
        private async void GetSettings()
        {
            var resultGoogle = await SettingsHelper.GetAppSetting("TurnOnGoogleInstallTimeApp");
        }

        private async void OnMenuItemClicked(object sender, EventArgs e)
        {
            // Clears every secure-storage entry before going to the login route, so no saved
            // session values carry over.
            SecureStorage.RemoveAll();
            await Shell.Current.GoToAsync("//LoginPage");
        }

        async void UpdateVersionTapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.bravario.pelvofen");
        }

        async void UpdateVersionAPKTapped(object sender, EventArgs e)
        {
            _installer.LaunchApp("com.bravario.dpkinstaller");
        }

        async void UpdateInstallerTapped(object sender, EventArgs e)
        {
            IsBusy = true;
            // The download only starts when install-from-unknown-sources permission is granted;
            // otherwise the user gets an alert instead.
            if (_installer.RequestPermissions())
            {
                await DownloadAPKFromAWS("com.bravario.dpkinstaller.apk");
            }
            else
            {
                await DisplayAlert("Permission Required", "Please grant permission to install apps from unknown sources, then try again.", "OK");
            }
            IsBusy = false;
        }

        // Downloads the APK to local storage and hands it to the installer while the button shows progress
        internal async Task DownloadAPKFromAWS(string key)
        {
            // Returns early if a download is already running, so repeated taps cannot start a
            // second download.
            if (_isUpdating)
                return;

            _isUpdating = true;

            // Start animation
            var cancellationTokenSource = new CancellationTokenSource();
            // The animation task is not awaited, so it runs alongside the download and only stops
            // when the finally block cancels its token.
            _ = AnimateButtonText(updateInstallerBtn, "Updating", cancellationTokenSource.Token);

            try
            {
                // Get the app's storage directory
                string storageDirectory = Path.Combine(FileSystem.AppDataDirectory);

                // Ensure the directory exists
                Directory.CreateDirectory(storageDirectory);

                // Define the file path where the APK will be saved
                string filePath = Path.Combine(storageDirectory, key);

                Console.WriteLine("Saving APK to: " + filePath);

                // The APK comes from the apps bucket the server names for this app.
                var app = (await new AppHelper().GetApps()).First(x => x.app.appName == "Time Study App");
                using (var response = await AWSHelper.GetS3Object(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey, app.appBucket, key))
                {
                    // Passing false for append means any earlier file with the same key is
                    // overwritten rather than extended.
                    await response.WriteResponseStreamToFileAsync(filePath, false, CancellationToken.None);
                }
                _installer.InstallApk(filePath);
            }
            finally
            {
                // Stop animation
                cancellationTokenSource.Cancel();
                // The finally block runs after success or failure, so the text and the _isUpdating
                // flag are always restored.
                updateInstallerBtn.Text = "Update Installer"; // Reset text
                _isUpdating = false;
            }
        }

        private async Task AnimateButtonText(MenuItem button, string baseText, CancellationToken token)
        {
            int dotCount = 0;
            while (!token.IsCancellationRequested)
            {
                // With a 500 ms delay per step the dot count goes 1, 2, 3, 0, giving "Updating.",
                // "Updating..", "Updating..." and then "Updating" again, two seconds per cycle.
                dotCount = (dotCount + 1) % 4; // Cycle through 0 to 3 dots
                string dots = new string('.', dotCount);

                // The text is set on the main thread because code after the delay may resume
                // elsewhere.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    button.Text = $"{baseText}{dots}";
                });

                await Task.Delay(500, token); // Animation speed
            }
        }
    }
}
