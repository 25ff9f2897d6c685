/*
 * Shows a billing response's media in a list: the constructor keeps the response, binds the page
 * to it and uses its Media as the list's items.
 */
using PelvoFen.Api.Responses;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickMediaPage : ContentPage
    {
        private AcardBillingResponse AcardBillingResponse;

        public PickMediaPage(AcardBillingResponse card)
        {
            // Must come before the MediaList assignment, because the named list is created here.
            InitializeComponent();
            AcardBillingResponse = card;
            BindingContext = AcardBillingResponse;
            MediaList.ItemsSource = AcardBillingResponse.Media;
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
        }


        private void MediaTapped_Tapped(object sender, EventArgs e)
        {
        }
    }
}
