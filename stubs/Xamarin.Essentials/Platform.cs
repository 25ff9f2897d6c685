// Stand-in for Xamarin.Essentials (Platform): the Android-typed Init and OnRequestPermissionsResult are added
// in another file of this partial class.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Hooks between Essentials and the platform's activity.
    /// </summary>
    public static partial class Platform
    {
    }
}
