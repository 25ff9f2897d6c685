/*
 * Lists billing responses. Clicking a row's button builds a time-study request from that row's
 * line ID and quantity, dates it with the server time, and opens the time-study entry page with
 * it.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DistinctBillingPage : ContentPage
    {
        /// <summary>
        /// This is static, so every instance of the page shares one helper.
        /// </summary>
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        private readonly List<AcardBillingResponse> _data;

        public DistinctBillingPage(List<AcardBillingResponse> data)
        {
            InitializeComponent();
            _data = data;
            DistinctBilling.ItemsSource = _data;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            // The button's CommandParameter carries its row's AcardBillingResponse. IsBusy stays
            // true only while the server time is awaited, not during navigation.
            var x = (sender as Button).CommandParameter;
            var f = x as AcardBillingResponse;
            var request = new CreateTimeStudyRequest()
            {
                LineID = f.LineID,
                Quantity = f.Qty,
                Date = await TimeZoneHelper.GetServerTimeInTimeZone()
            };
            IsBusy = false;

            await Navigation.PushAsync(new EnterTimeStudy(request));
        }
    }
}
