/*
 * Hosts a Xamarin Community Toolkit camera control declared in XAML. The photo button calls
 * Shutter on it, and the control's capture, availability and failure events come to the handlers
 * here.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraView : ContentPage
    {
        public CameraView()
        {
            InitializeComponent();            
        }
        private void OnTakePhotoClicked(object sender, EventArgs e)
        {
            cameraView.Shutter();
        }
        void OnPhotoCaptured(object sender, MediaCapturedEventArgs e)
        {
        }

        private void cameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
        }

        private void cameraView_OnAvailable(object sender, bool e)
        {           
        }

        private void cameraView_MediaCaptureFailed(object sender, string e)
        {            
        }
    }
}
