// Stand-in for Xamarin.Essentials (Platform, Android): keeps the activity the head hands in; the permission
// results need no work here, since the device stand-in grants what the app asks for.
namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        /// <summary>
        /// The activity Essentials runs in, once Init was called.
        /// </summary>
        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
