// Stand-in for Xamarin.Essentials (Browser): there is no browser here, so the address is recorded and shown.
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens web pages.
    /// </summary>
    public static class Browser
    {
        /// <summary>
        /// Records the address in DeviceHost.OpenedUrls and reports it as device activity.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            DeviceHost.AddOpenedUrl(uri);
            DeviceHost.ReportActivity("Browser opened " + uri);
            return Task.CompletedTask;
        }
    }
}
