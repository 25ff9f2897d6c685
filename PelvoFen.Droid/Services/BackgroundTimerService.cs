/*
 * Runs named elapsed-time counters inside a foreground service, driven by intents that carry name,
 * action and optional periodMs extras. OnStartCommand creates a TimerEntry and starts its RunLoop
 * on first use of a name, or applies start, pause or reset to an existing entry. Each loop wakes
 * every PeriodMs, updates a per-timer notification and, on the main thread, sends the elapsed time
 * over MessagingCenter under TimerTick:<name>. Entries sit in a static dictionary shared by the
 * loops and command handling, and only OnDestroy cancels and clears them.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Droid.Services
{
    [Service(Enabled = true, Exported = false, ForegroundServiceType = Android.Content.PM.ForegroundService.TypeDataSync)]
    public class BackgroundTimerService : Android.App.Service
    {
        const string CHANNEL_ID = "multi_timer_channel";
        const int BASE_NOTIF_ID = 4000;
        /// <summary>
        /// Static, so every service instance in the process sees the same entries. It is keyed by
        /// the name extra, so commands with the same name act on one timer.
        /// </summary>
        static readonly ConcurrentDictionary<string, TimerEntry> Timers = new();

        // per-timer state
        class TimerEntry
        {
            public string Name;
            public int PeriodMs;                 // e.g., 1000 or 2000
            public TimeSpan Accumulated;         // time banked across Start/Pause
            public bool Paused;                  // paused -> stopwatch stopped
            public Stopwatch Stopwatch;          // measures current run segment
            public CancellationTokenSource Cts;  // cancels the tick loop
        }

        public override void OnCreate()
        {
            base.OnCreate();
            CreateNotificationChannel();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            string name = intent?.GetStringExtra("name");              // e.g., timer.Name
            string action = intent?.GetStringExtra("action") ?? "start"; // "start" | "pause" | "reset"
            int periodMs = intent?.GetIntExtra("periodMs", -1) ?? -1;  // optional period override

            // A sticky restart delivers a null intent and ends here without touching any timer.
            if (string.IsNullOrWhiteSpace(name)) return StartCommandResult.Sticky;

            // Make sure we're foreground so Android doesn't kill us
            StartForeground(BASE_NOTIF_ID, BuildNotification("Timer service active"));

            // Ensure we have a timer entry for this name
            if (!Timers.TryGetValue(name, out var entry))
            {
                // Any other action, even an unknown string, creates and starts a new timer; a
                // missing or non-positive periodMs falls back to 1000.
                if (action == "pause")
                {
                    // Pause on an unknown timer → nothing to do
                    return StartCommandResult.Sticky;
                }

                entry = new TimerEntry
                {
                    Name = name,
                    PeriodMs = periodMs > 0 ? periodMs : 1000,
                    Accumulated = TimeSpan.Zero,
                    Paused = false,
                    Stopwatch = Stopwatch.StartNew(),
                    Cts = new CancellationTokenSource()
                };

                // If the name was added first by another command, this entry is dropped and no
                // second loop starts.
                if (Timers.TryAdd(name, entry))
                {
                    RunLoop(entry);
                    // PeriodMs / 1000 is integer division, so 1500 shows as every 1s and 500 as
                    // every 0s.
                    Notify(entry, $"{name}: {entry.Accumulated:hh\\:mm\\:ss} (every {entry.PeriodMs / 1000}s)");
                }

                return StartCommandResult.Sticky;
            }

            // Update period if provided
            if (periodMs > 0) entry.PeriodMs = periodMs;

            // An unrecognized action on an existing timer only applies the period and posts no new
            // text.
            switch (action)
            {
                case "start":
                    if (entry.Paused)
                    {
                        entry.Paused = false;
                        entry.Stopwatch = Stopwatch.StartNew(); // continue counting
                    }
                    Notify(entry, $"{name}: {CurrentElapsed(entry):hh\\:mm\\:ss} (every {entry.PeriodMs / 1000}s)");
                    break;

                case "pause":
                    if (!entry.Paused)
                    {
                        // Banks the running segment. With 30s accumulated and 5s on the stopwatch,
                        // Accumulated becomes 35s and the stopwatch is dropped, so the shown value
                        // stays at 35s while paused.
                        entry.Accumulated += entry.Stopwatch?.Elapsed ?? TimeSpan.Zero;
                        entry.Stopwatch?.Stop();
                        entry.Stopwatch = null;
                        entry.Paused = true;
                    }
                    Notify(entry, $"{name} (paused): {CurrentElapsed(entry):hh\\:mm\\:ss}");
                    break;

                case "reset":
                    entry.Accumulated = TimeSpan.Zero;
                    // A paused timer stays paused at zero, while a running one restarts its
                    // segment from zero.
                    if (!entry.Paused)
                    {
                        entry.Stopwatch = Stopwatch.StartNew();
                    }
                    Notify(entry, $"{name} (reset): {CurrentElapsed(entry):hh\\:mm\\:ss}");
                    break;
            }

            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Each pass rereads PeriodMs and Paused, so a new period applies after the current delay,
        /// and a paused timer still refreshes its notification with a frozen value.
        /// </summary>
        private void RunLoop(TimerEntry t)
        {
            var token = t.Cts.Token;

            Task.Run(async () =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        await Task.Delay(t.PeriodMs, token);

                        var elapsed = CurrentElapsed(t);
                        string text = t.Paused
                            ? $"{t.Name} (paused): {elapsed:hh\\:mm\\:ss}"
                            : $"{t.Name}: {elapsed:hh\\:mm\\:ss} (every {t.PeriodMs / 1000}s)";

                        // Notification always updates
                        Notify(t, text);

                        var topic = "TimerTick:" + t.Name; // e.g., "TimerTick:Timer1MultiSec"
                        try
                        {
                            // Sent on the UI thread with the sender typed as object and the
                            // payload as TimeSpan, so a subscriber must use those same types to
                            // receive it.
                            new Handler(Looper.MainLooper).Post(() =>
                            {
                                MessagingCenter.Send((object)this, topic, elapsed);
                            });
                        }
                        catch (Exception ex)
                        {
                            // ignore if app not foreground or labels not visible
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // normal on Cancel(); no action needed
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // Keep TimerEntry in Timers for resume to work later.
                }
            }, token);
        }

        /// <summary>
        /// Adds the banked time to the running segment, or returns banked time alone when paused:
        /// 30s plus a 5s stopwatch gives 00:00:35.
        /// </summary>
        private static TimeSpan CurrentElapsed(TimerEntry t)
        {
            return t.Accumulated + (t.Paused ? TimeSpan.Zero : (t.Stopwatch?.Elapsed ?? TimeSpan.Zero));
        }

        private void Notify(TimerEntry t, string text)
        {
            var man = NotificationManagerCompat.From(this);
            int id = NotiId(t.Name);
            man.Notify(id, BuildNotification(text));
        }

        /// <summary>
        /// Masking clears the hash's sign bit so the offset is non-negative, and within the process
        /// a name always maps to the same notification id.
        /// </summary>
        private int NotiId(string name) => BASE_NOTIF_ID + (name.GetHashCode() & 0x7FFFFFFF);

        /// <summary>
        /// Clearing the static dictionary means a later command for any name starts a fresh timer
        /// from zero.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (var kv in Timers)
            {
                var t = kv.Value;
                t.Cts.Cancel();
                t.Stopwatch?.Stop();
                NotificationManagerCompat.From(this).Cancel(NotiId(t.Name));
            }
            Timers.Clear();
            base.OnDestroy();
        }

        public override IBinder OnBind(Intent intent) => null;

        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26), so earlier versions skip
            // this step.
            if (Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O) return;
            var channel = new NotificationChannel(CHANNEL_ID, "Background Timers", NotificationImportance.Low)
            {
                Description = "Runs timers in the background."
            };
            var manager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            manager.CreateNotificationChannel(channel);
        }

        Notification BuildNotification(string contentText)
        {
            // Tapping any of these notifications opens this app's launcher activity; request code
            // 0 with UpdateCurrent makes them share one PendingIntent.
            var openApp = PackageManager.GetLaunchIntentForPackage(PackageName);
            var pendingIntent = PendingIntent.GetActivity(
                this, 0, openApp,
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            // OnlyAlertOnce keeps the per-tick updates silent, and Ongoing stops the user from
            // swiping the notification away.
            return new NotificationCompat.Builder(this, CHANNEL_ID)
                .SetContentTitle("Background Timer")
                .SetContentText(contentText)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(contentText))
                .SetSmallIcon(2131165343)
                .SetOnlyAlertOnce(true)
                .SetOngoing(true)
                .SetContentIntent(pendingIntent)
                .Build();
        }
    }
}
