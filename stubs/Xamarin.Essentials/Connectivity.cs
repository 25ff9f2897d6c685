// Stand-in for Xamarin.Essentials (Connectivity, NetworkAccess, ConnectivityChangedEventArgs): the network state
// is Internet until the host changes it through DeviceHost.SetNetworkAccess.
using System;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The kind of network access the device has.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    /// <summary>
    /// Carries the network access after a change.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a change to the given access.
        /// </summary>
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        /// <summary>
        /// The network access now in force.
        /// </summary>
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>
    /// The device's network state.
    /// </summary>
    public static class Connectivity
    {
        private static volatile NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>
        /// The current network access.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get { return networkAccess; }
        }

        /// <summary>
        /// Raised when the network access changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void SetNetworkAccess(NetworkAccess access)
        {
            if (networkAccess == access)
            {
                return;
            }

            networkAccess = access;
            DeviceHost.ReportActivity("Network: " + access);
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
