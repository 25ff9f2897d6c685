using PelvoFen.Interface;
using Xamarin.Forms;

namespace PelvoFen.Views
{
    /// <summary>
    /// Downloads the installer app's APK and hands it to the installer, then goes back.
    /// </summary>
    public class UpdateInstaller : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (DependencyService.Get<IApkInstaller>().RequestPermissions())
                await ((AppShell)Shell.Current).DownloadAPKFromAWS("com.bravario.dpkinstaller.apk");
            else
                await DisplayAlert("Permission Required", "Please grant permission to install apps from unknown sources, then try again.", "OK");
            await Navigation.PopAsync();
        }
    }
}
