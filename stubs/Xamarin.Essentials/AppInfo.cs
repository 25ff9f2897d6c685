// Stand-in for Xamarin.Essentials (AppInfo): the version the host sets, else the entry assembly's version.
using System.Reflection;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Facts about the running app.
    /// </summary>
    public static class AppInfo
    {
        /// <summary>
        /// The version name, as "Major.Minor" of the entry assembly unless the host set DeviceHost.VersionString.
        /// </summary>
        public static string VersionString
        {
            get
            {
                if (!string.IsNullOrEmpty(DeviceHost.VersionString))
                {
                    return DeviceHost.VersionString;
                }

                var version = Assembly.GetEntryAssembly()?.GetName().Version;
                return version == null ? "1.0" : $"{version.Major}.{version.Minor}";
            }
        }
    }
}
