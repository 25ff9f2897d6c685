/*
 * Flyout header view exposing the app version string and the current user's name as properties.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutHeader : ContentView
    {
        public string VersionText { get; set; }
        public string Username { get; set; }
        public FlyoutHeader()
        {
            // Both values are set before InitializeComponent loads the XAML, because these
            // auto-properties raise no change notification afterwards.
            VersionText = "Version: " + AppInfo.VersionString;
            Username = App.DeviceInfoData.User.username;
            InitializeComponent();
        }
    }
}
