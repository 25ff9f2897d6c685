// Stand-in for Xamarin.Essentials (Platform): the Android-typed Init and OnRequestPermissionsResult are
// in Platform.Android.cs.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Hooks between Essentials and the platform's activity.
    /// </summary>
    public static partial class Platform
    {
    }
}
