using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Interface;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaunchInstaller : ContentPage
    {
        IApkInstaller Installer;
        public LaunchInstaller()
        {
            InitializeComponent();
            // Resolves the platform-specific implementation registered with DependencyService; if
            // none is registered this stays null and OnAppearing would fail.
            Installer = DependencyService.Get<IApkInstaller>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Installer.LaunchApp("com.bravario.dpkinstaller");
            // Pops straight off the main page's navigation stack after launching, so this page
            // only acts as a pass-through each time it appears.
            Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
