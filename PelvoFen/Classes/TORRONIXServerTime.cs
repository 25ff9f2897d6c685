using System;
using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.Api.Requests;

namespace PelvoFen.Classes
{
    /// <summary>
    /// The server's clock: keeps the offset between the server and this device, taken from the
    /// server-time request and re-taken every refresh interval (in seconds) and on TrueUpToServer.
    /// </summary>
    public class TORRONIXServerTime
    {
        private TimeSpan offset = TimeSpan.Zero;
        private readonly BackgroundTimer refreshTimer;

        /// <summary>
        /// The server's current time.
        /// </summary>
        public DateTime CurrentDateTime => DateTime.Now + offset;

        public TORRONIXServerTime(int refreshInterval)
        {
            TrueUpToServer();
            if (refreshInterval > 0)
            {
                refreshTimer = new BackgroundTimer("TORRONIXServerTime", refreshInterval * 1000, elapsed => TrueUpToServer());
                refreshTimer.Start();
            }
        }

        /// <summary>
        /// Takes the offset from the server again; a failed call keeps the last offset.
        /// </summary>
        public async Task TrueUpToServer()
        {
            var response = await ApiClient.Dispatch(new GetServerTimeRequest());
            if (response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
                offset = response.Content.ServerDate - DateTime.Now;
        }
    }
}
