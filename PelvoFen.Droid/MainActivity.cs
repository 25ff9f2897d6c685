using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace PelvoFen.Droid
{
    /// <summary>
    /// The launcher activity: starts Xamarin.Essentials, Xamarin.Forms and the community toolkit, then shows the app.
    /// </summary>
    [Activity(Label = "PelvoFen", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            new global::Xamarin.CommunityToolkit.Initializer.XCTInitCaller().CallInit();
            LoadApplication(new App());
        }

        /// <summary>
        /// Essentials needs the permission answers (MediaPicker asks for the camera).
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
