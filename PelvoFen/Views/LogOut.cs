using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Views
{
    /// <summary>
    /// Clears the secure storage and returns to the login page.
    /// </summary>
    public class LogOut : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            SecureStorage.RemoveAll();
            await Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
