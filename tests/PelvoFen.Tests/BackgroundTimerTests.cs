/*
 * Boots an emulated device with the app's manifest and runs a main looper on its own thread. One
 * BackgroundTimer is then driven through start, stop, restart and reset, and the test sleeps
 * between steps to check ticks and elapsed time. Every timer call is posted to the main looper and
 * awaited, so the timer runs on the looper thread.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Host;
using Android.OS;
using PelvoFen.Classes;
using PelvoFen.Droid.Services;
using PelvoFen.Interfaces;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// The timer path the app's timers run on: BackgroundTimer → IBackgroundTimerPlatform →
    /// BackgroundTimerService → MessagingCenter, on the device's main looper.
    /// </summary>
    public class BackgroundTimerTests
    {
        [Fact]
        public void TicksComeFromTheServicePauseKeepsTimeAndResetZeroesIt()
        {
            var manifest = AndroidManifest.Load(Path.Combine(BackEnd.Root, "PelvoFen.Droid/Properties/AndroidManifest.xml"));
            manifest.AddComponentsFrom(typeof(BackgroundTimerService).Assembly);
            // A fresh temporary folder for each run keeps device files from earlier runs out of
            // this one.
            AndroidDevice.Boot(manifest, Directory.CreateTempSubdirectory("pelvofen-device").FullName);
            var ready = new ManualResetEventSlim();
            // The loop thread is a background thread, so it cannot keep the test process alive.
            // Waiting on ready ensures Looper.MainLooper exists before the first post.
            new Thread(() => { Looper.PrepareMainLooper(); ready.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
            ready.Wait();
            var application = new Application();
            application.Attach();
            Xamarin.Forms.Forms.Init(application, null);
            Xamarin.Forms.DependencyService.Register<IBackgroundTimerPlatform, BackgroundTimerPlatform>();

            int ticks = 0;
            BackgroundTimer timer = null;
            OnMain(() => timer = new BackgroundTimer("test", 100, elapsed => ticks++));
            OnMain(timer.Start);
            // At 100 ms per tick, 700 ms leaves room for several ticks even on a slow machine.
            Thread.Sleep(700);
            Assert.True(ticks > 0);
            Assert.True(timer.Elapsed > TimeSpan.Zero);

            OnMain(timer.Stop);
            var paused = timer.Elapsed;
            int ticksWhenPaused = ticks;
            Thread.Sleep(500);
            // While stopped, both the tick count and Elapsed must stay exactly where they were 500
            // ms earlier.
            Assert.Equal(ticksWhenPaused, ticks);
            Assert.Equal(paused, timer.Elapsed);

            OnMain(timer.Start);
            Thread.Sleep(500);
            Assert.True(timer.Elapsed > paused);

            OnMain(timer.Stop);
            // Reset is called on a stopped timer, and Elapsed is read after 300 ms, so a late tick
            // would show up as a non-zero value.
            OnMain(timer.Reset);
            Thread.Sleep(300);
            Assert.Equal(TimeSpan.Zero, timer.Elapsed);
        }

        static void OnMain(Action action)
        {
            // Blocks the caller until the looper has run the action, so the next assertion sees
            // its effect.
            var done = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() => { action(); done.Set(); });
            done.Wait();
        }
    }
}
