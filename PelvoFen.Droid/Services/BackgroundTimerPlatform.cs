using Android.App;
using Android.Content;
using Android.OS;
using PelvoFen.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(PelvoFen.Droid.Services.BackgroundTimerPlatform))]
namespace PelvoFen.Droid.Services
{
    /// <summary>
    /// Runs the named timers in BackgroundTimerService: each call starts the service with the timer's name and an
    /// action ("start", "pause" or "reset"), as a foreground service from Android O on.
    /// </summary>
    public class BackgroundTimerPlatform : IBackgroundTimerPlatform
    {
        public void StartTimer(string name, int periodMs)
        {
            Send(name, "start", periodMs);
        }

        /// <summary>
        /// Pauses rather than removes the timer, so a later StartTimer with the same name resumes it.
        /// </summary>
        public void StopTimer(string name)
        {
            Send(name, "pause", -1);
        }

        public void Reset(string name)
        {
            Send(name, "reset", -1);
        }

        private static void Send(string name, string action, int periodMs)
        {
            var context = Application.Context;
            var intent = new Intent(context, typeof(BackgroundTimerService));
            intent.PutExtra("name", name);
            intent.PutExtra("action", action);
            if (periodMs > 0)
            {
                intent.PutExtra("periodMs", periodMs);
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                context.StartForegroundService(intent);
            }
            else
            {
                context.StartService(intent);
            }
        }
    }
}
