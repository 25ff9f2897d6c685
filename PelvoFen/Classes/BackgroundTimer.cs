using System;
using PelvoFen.Interfaces;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// A named timer run by the platform's background timer service. Timers are keyed by name, so
    /// two instances with the same name share one timer. The service keeps ticking while paused;
    /// ticks are only passed on while this timer runs.
    /// </summary>
    public class BackgroundTimer : IDisposable
    {
        private readonly string name;
        private readonly int periodMs;
        private readonly Action<TimeSpan> onTick;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// The time the service has counted for this name while running.
        /// </summary>
        public TimeSpan Elapsed { get; private set; }

        public BackgroundTimer(string name, int periodMs, Action<TimeSpan> onTick)
        {
            this.name = name;
            this.periodMs = periodMs;
            this.onTick = onTick;
            MessagingCenter.Subscribe<object, TimeSpan>(this, "TimerTick:" + name, (sender, elapsed) =>
            {
                if (!IsRunning)
                    return;
                Elapsed = elapsed;
                this.onTick?.Invoke(elapsed);
            });
        }

        private static IBackgroundTimerPlatform Platform => DependencyService.Get<IBackgroundTimerPlatform>();

        public void Start()
        {
            IsRunning = true;
            Platform.StartTimer(name, periodMs);
        }

        /// <summary>
        /// Pauses the timer; the time counted so far is kept.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            Platform.StopTimer(name);
        }

        /// <summary>
        /// Zeroes the time counted so far.
        /// </summary>
        public void Reset()
        {
            Elapsed = TimeSpan.Zero;
            Platform.Reset(name);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<object, TimeSpan>(this, "TimerTick:" + name);
            Stop();
        }
    }
}
