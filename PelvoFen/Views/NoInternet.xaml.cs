/*
 * Polls connectivity every two seconds while this page is visible and, once internet access is
 * reported, stops polling and pops the top modal page off the main page's navigation on the main
 * thread. Polling starts on appearing and is stopped and disposed on disappearing.
 */
using System;
using System.Timers;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : ContentPage
    {
        private System.Timers.Timer _networkCheckTimer;
        public NoInternet()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            StartNetworkCheck();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            StopNetworkCheck();
        }
        private void StartNetworkCheck()
        {
            // Interval is in milliseconds; each appearance creates a fresh timer in the field.
            _networkCheckTimer = new System.Timers.Timer(2000);
            _networkCheckTimer.Elapsed += async (sender, e) =>
            {
                if (Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    // Elapsed fires on a thread-pool thread, so navigation is marshalled to the
                    // main thread.
                    await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // Stops further ticks before popping.
                        _networkCheckTimer.Stop();
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    });
                }
            };
            _networkCheckTimer.Start();
        }
        private void StopNetworkCheck()
        {
            // Null-conditional in case the timer was never created.
            _networkCheckTimer?.Stop();
            _networkCheckTimer?.Dispose();
        }
    }
}
