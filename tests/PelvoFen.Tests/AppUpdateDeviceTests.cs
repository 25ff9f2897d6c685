/*
 * Drives the tablet through scripted console sessions and checks the printed screen and "[device]"
 * log for the app-update paths, the timer service's notifications, losing the network and tapping
 * a notification; one test instead calls the install receiver directly. Each script is a
 * newline-separated list of commands, usually after the login prefix, and the assertions count or
 * order the log lines that Tablet.Run returns. The class belongs to the "app" collection, so its
 * tests run one at a time with the other classes sharing the back end. The constructor resets that
 * back end before each test.
 */
using System;
using System.IO;
using Android.Content;
using PelvoFen.Droid.Classes;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// The store page, the installer app, the installer update, the new-version tile, the timer
    /// service's notifications, waiting for the internet and the notification set-up, from the start.
    /// </summary>
    [Collection("app")]
    public class AppUpdateDeviceTests
    {
        const string StoreUrl = "https://play.google.com/store/apps/details?id=com.bravario.pelvofen";
        /// <summary>
        /// Several tests match these log lines, and some also check that Launched comes after
        /// Installed in the output.
        /// </summary>
        const string Launched = "[device] launched app com.bravario.dpkinstaller";
        const string Installed = "[device] installed package com.bravario.dpkinstaller";

        public AppUpdateDeviceTests(BackEnd backEnd)
        {
            // xUnit builds a new instance for each test, so this reset gives every test the seeded
            // back-end state whatever earlier tests posted.
            backEnd.Reset();
        }

        /// <summary>
        /// Runs the tablet with the app reporting the given version (AppInfo.VersionString).
        /// </summary>
        static string RunAsVersion(string version, string script)
        {
            // The variable is process-wide, which is why the finally block clears it; without
            // that, every later Tablet.Run in the collection would report this version too.
            Environment.SetEnvironmentVariable("PELVOFEN_APP_VERSION", version);
            try
            {
                return Tablet.Run(script);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PELVOFEN_APP_VERSION", null);
            }
        }

        /// <summary>
        /// Counts non-overlapping occurrences: a part that appears twice splits the text into three
        /// pieces, so the result is 2.
        /// </summary>
        static int Count(string text, string part) => text.Split(part).Length - 1;

        [Fact]
        public void UpdateAppOpensTheStorePageFromTheMenuAndTheFlyout()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "flyout\ngo \"Update App\"\nflyout\ntap \"Google Update\"");

            // The flyout page and the flyout button are two separate routes, so exactly two
            // browser lines are expected.
            Assert.Equal(2, Count(screen, "[device] Browser opened " + StoreUrl));
        }

        [Fact]
        public void InstallerAppLaunchesOnlyOnceInstalled()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") +
                "flyout\ngo \"Update App APK\"\nflyout\ntap \"Update Installer\"\nwait 500\nflyout\ntap \"Update App\"\nwait 500");

            // The first launch line must come after the install line, which shows nothing was
            // launched before the installer app existed; two launch lines are expected in all.
            int installed = screen.IndexOf(Installed);
            Assert.True(installed > 0);
            Assert.Equal(2, Count(screen, Launched));
            Assert.True(screen.IndexOf(Launched) > installed);
        }

        [Fact]
        public void UpdateInstallerDownloadsTheApkFromTheAppsBucketAndInstallsIt()
        {
            // A fresh device folder lets the test read back the file the app wrote under its own
            // files directory.
            var device = Directory.CreateTempSubdirectory("pelvofen-device").FullName;
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "flyout\ngo \"Update Installer\"\nwait 500", device);

            var apk = Path.Combine(device, "data/com.bravario.pelvofen/files/com.bravario.dpkinstaller.apk");
            Assert.StartsWith("Stand-in APK of the installer app", File.ReadAllText(apk));
            Assert.Contains("[device] package installer opened for content://com.bravario.pelvofen.fileprovider/files/com.bravario.dpkinstaller.apk", screen);
            Assert.Contains(Installed, screen);
        }

        [Fact]
        public void OlderAppShowsTheNewVersionTileWhoseTapLaunchesTheInstaller()
        {
            var screen = RunAsVersion("0.9", Tablet.Login("Sam Carter") +
                "wait 500\nflyout\ngo \"Update Installer\"\nwait 500\ntap \"A new version is available 1.0\"");

            // Version 0.9 is older than the 1.0 in the tile text, so the tile appears, and its tap
            // must launch the installer after the install step.
            Assert.Contains("Label \"A new version is available 1.0\"", screen);
            Assert.True(screen.IndexOf(Launched) > screen.IndexOf(Installed));
        }

        [Fact]
        public void VersionsAreComparedPartByPartSoEqualOrNewerShowsNoTile()
        {
            // "1.00" equals 1.0 part by part, while "1.1" and "1.0.1" are newer, so none of the
            // three may show the tile or end in a FATAL line.
            foreach (var version in new[] { "1.00", "1.1", "1.0.1" })
            {
                var screen = RunAsVersion(version, Tablet.Login("Sam Carter") + "wait 500\nprint");

                // The page title printed after login carries the reported version, which confirms
                // the variable took effect.
                Assert.Contains("=== " + version + " -  (HomePage)", screen);
                Assert.DoesNotContain("A new version is available", screen);
                Assert.DoesNotContain("FATAL", screen);
            }
        }

        [Fact]
        public void InstallReceiverAnswersOnlyTheExpectedPackageBeingAddedOrReplaced()
        {
            // The receiver gets a null context. An install action or another package must leave
            // the counter at 0, while the added and replaced actions for the named package count
            // once each, giving 2.
            int calls = 0;
            var receiver = new ApkInstaller.PackageInstallReceiver(() => calls++, "com.bravario.dpkinstaller");
            Intent Package(string action, string package) => new Intent(action).SetData(Android.Net.Uri.Parse("package:" + package));

            receiver.OnReceive(null, Package(Intent.ActionPackageAdded, "com.other.app"));
            receiver.OnReceive(null, Package(Intent.ActionPackageInstall, "com.bravario.dpkinstaller"));
            Assert.Equal(0, calls);

            receiver.OnReceive(null, Package(Intent.ActionPackageAdded, "com.bravario.dpkinstaller"));
            receiver.OnReceive(null, Package(Intent.ActionPackageReplaced, "com.bravario.dpkinstaller"));
            Assert.Equal(2, calls);
        }

        [Fact]
        public void SupervisorTimersRunAsNotificationsOfTheForegroundService()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "wait 500\nprint");

            // Only the last Notifications section is checked, so the shade comes from the final
            // print and not from an earlier screen.
            var shade = screen.Substring(screen.LastIndexOf("Notifications:"));
            Assert.Contains("[device] service BackgroundTimerService started (foreground)", screen);
            Assert.Contains("Background Timer: WorkChart: 00:00:00 (every 60s)", shade);
            Assert.Contains("Background Timer: NewVersionAlert: 00:00:00 (every 300s)", shade);
        }

        [Fact]
        public void LostNetworkShowsNoInternetAndLoginRebindsWhenItReturns()
        {
            var screen = Tablet.Run("pick Users \"Ana Torres\"\nnetwork off\nnetwork on\nwait 3000\nprint");

            // The modal appears while the network is off; after it returns, the 3000 ms wait gives
            // the login page time to rebind.
            Assert.Contains("=== (no title) (NoInternet) [modal 1] ===", screen);
            var back = screen.Substring(screen.LastIndexOf("> print"));
            Assert.Contains("(LoginPage)", back);
            // The rebind loads a new user list, which clears the unsaved pick.
            Assert.Contains("Picker #Users title \"Select a User\" (none)", back);
        }

        [Fact]
        public void TappingTheLocalNotificationOpensTheWorkChart()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "notify\nwait 500");

            // Searching only after the tap line ties the WorkChartList page to the notification
            // tap and not to anything shown earlier.
            Assert.Contains("(WorkChartList)", screen.Substring(screen.IndexOf("[device] Notification tapped")));
        }
    }
}
