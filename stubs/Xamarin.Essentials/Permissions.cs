// Stand-in for Xamarin.Essentials (Permissions): the app only imports it with `using static`, so it is empty.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Runtime permissions; no member is used by the app.
    /// </summary>
    public static class Permissions
    {
    }
}
