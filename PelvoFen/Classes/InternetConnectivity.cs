using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// Watches the network: shows the NoInternet page while it is lost and raises
    /// OnInternetRestored when it returns.
    /// </summary>
    public class InternetConnectivity
    {
        private readonly INavigation navigation;
        private bool online = true;

        public event EventHandler OnInternetRestored;

        /// <summary>
        /// The navigation to show NoInternet on; null uses the main page's.
        /// </summary>
        public InternetConnectivity(INavigation navigation)
        {
            this.navigation = navigation;
            Connectivity.ConnectivityChanged += (sender, e) => Check(e.NetworkAccess);
        }

        public void ReCheckConnectivityOnResume()
        {
            Check(Connectivity.NetworkAccess);
        }

        private void Check(NetworkAccess access)
        {
            bool nowOnline = access == NetworkAccess.Internet;
            if (nowOnline == online)
                return;
            online = nowOnline;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var nav = navigation ?? Application.Current.MainPage?.Navigation;
                if (!online)
                {
                    await nav.PushModalAsync(new Views.NoInternet());
                }
                else
                {
                    OnInternetRestored?.Invoke(this, EventArgs.Empty);
                }
            });
        }
    }
}
