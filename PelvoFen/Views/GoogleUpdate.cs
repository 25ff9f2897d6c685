using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Views
{
    /// <summary>
    /// Opens the app's store page to update it, then goes back.
    /// </summary>
    public class GoogleUpdate : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.bravario.pelvofen");
            // Popped once the push that showed this page has finished.
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
        }
    }
}
