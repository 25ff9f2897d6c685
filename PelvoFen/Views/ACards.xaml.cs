/*
 * Shows an ACardControl for a work center on a page pushed onto the main page's navigation stack.
 * When the control closes, the page pops itself and raises its own OnFormClosed with the control's
 * TimeStudy.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ACards : ContentPage
    {
        private ACardControl ACardControl { get; set; }
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        public string BarcodeToolbarText
        {
            get
            {
                return LocalizationHelper.LocalizationText("TimeStudyScanBarcodeCamera");
            }
        }

        public event FormClosed OnFormClosed;

        public ACards(int workcenterId)
        {
            InitializeComponent();
            ACardControl = new ACardControl(true);
            ACardContainer.Children.Add(ACardControl);
            ACardControl.BindForm(workcenterId);
            ACardControl.OnFormClosed += ACardControlResponse;
            // Lets bindings on this page resolve against the page itself, such as
            // BarcodeToolbarText.
            BindingContext = this;
        }

        private async void ACardControlResponse(object sender, EventArgs e)
        {
            // The cast throws an InvalidCastException if the control raises the event with any
            // other EventArgs type.
            ACardControl.FormClosedEventArgs args = (ACardControl.FormClosedEventArgs)e;
            // With no subscriber, nothing happens here: the page stays on the stack and the
            // TimeStudy is dropped.
            if (OnFormClosed != null)
            {
                await Application.Current.MainPage.Navigation.PopAsync();
                OnFormClosed(this, new FormClosedEventArgs() { TimeStudy = args.TimeStudy });
            }
        }
        public class FormClosedEventArgs : EventArgs
        {
            public EditTimestudyRequest TimeStudy { get; set; }
        }
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
    }
}
