/*
 * Shows supervisor time entries fetched from the API in a list and reloads them each time the page
 * appears. It opens SupervisorDetailPage with a tapped entry's Id when Edit is picked, or with 0
 * from AddNew. OnAppearing calls BindPage, which awaits GetSupervisorTimeList and binds
 * Content.Response to ListSupervisors.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupervisorListPage : ContentPage
    {
        public SupervisorListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // BindPage is async void and not awaited, so OnAppearing returns before the list
            // loads.
            BindPage();
        }
        /// <summary>
        /// Binds the page.  Loads the supervisor time entries into the list
        /// </summary>
        private async void BindPage()
        {
            try
            {
                Loading.IsVisible = Loading.IsRunning = true;

                var response = await GetSupervisorTimeList();

                // If Content is null, the resulting exception is caught below and its message is
                // shown in an alert.
                ListSupervisors.ItemsSource = response.Content.Response;

                Loading.IsVisible = Loading.IsRunning = false;


            }
            catch (Exception ex)
            {
                Loading.IsVisible = false;
                await DisplayAlert("An Error Occurred", ex.Message, "Ok");
            }

        }

        private async void AddNew(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SupervisorDetailPage(0));

        }

        private async void SupervisorSelected(object o, EventArgs e)
        {
            IsBusy = true;

            // These casts expect an ItemTapped event whose item is a GetSupervisorResponse; any
            // other sender or item throws InvalidCastException.
            var tappedArgs = (ItemTappedEventArgs)e;
            var supervisor = (GetSupervisorResponse)tappedArgs.Item;
            

            var action = await DisplayActionSheet("Time Entry Selected", "Cancel", null, new[] { "Edit" });
            // Cancel or dismissing the sheet yields something other than "Edit", so no page opens.
            if (action == "Edit")
            {
                EditSupervisorTime(supervisor);
            }
            IsBusy = false;
        }

        private async void EditSupervisorTime(GetSupervisorResponse SelectedSupervisorTime)
        {
            
            await Navigation.PushAsync(new SupervisorDetailPage(SelectedSupervisorTime.Id));

        }


        private async Task<StatusResponse<GetSupervisorListResponse>> GetSupervisorTimeList()
        {
            var req = new GetSupervisorListRequest();

            return await ApiClient.Dispatch<GetSupervisorListResponse>(req);
        }


    }




}
