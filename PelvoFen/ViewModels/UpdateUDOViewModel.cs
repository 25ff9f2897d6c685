/*
 * Backs a page that marks an Acard line complete by sending a shipping tracking number. BindModel
 * must run first: it builds the update request for a line id and loads that line's Acard through
 * Api.ApiClient. UpdateCommand then runs UpdateButtonClicked, which checks the tracking number,
 * sends the request through VelveRiaApiHelper's ApiClient, and reports each outcome through
 * IMessageService.
 */
using PelvoFen.Api.Requests;
using VelveRiaApiHelper.Models.Request;
using System;
using System.Threading.Tasks;


namespace PelvoFen.ViewModels
{
    public class UpdateUDOViewModel : BaseViewModel
    {

        Services.IMessageService _messageService;
        UpdateUDORequest updateAcardRequest;
        public Api.Responses.GetSingleAcardResponse _acard;


        public Xamarin.Forms.Command UpdateCommand { get; set; }
        /// <summary>
        /// Null until BindModel runs. UpdateButtonClicked reads ShippingTrackingNumber from this
        /// object.
        /// </summary>
        public UpdateUDORequest UpdateAcardRequest => updateAcardRequest;
        public Api.Responses.GetSingleAcardResponse Acard
        {
            get => _acard;
            set
            {
                _acard = value;
                OnPropertyChanged("Acard");
            }
        }

        public UpdateUDOViewModel() : base()
        {
            UpdateCommand = new Xamarin.Forms.Command(UpdateButtonClicked);
            _messageService = Xamarin.Forms.DependencyService.Get<Services.IMessageService>();
        }

        /// <summary>
        /// Every exit path clears IsRunning before awaiting its message, so the busy indicator
        /// stops even while the alert stays open.
        /// </summary>
        public async void UpdateButtonClicked(object obj)
        {
            IsRunning = true;

           

            // UpdateAcardRequest is read here, outside the try block, so BindModel must already
            // have run.
            if(string.IsNullOrEmpty(UpdateAcardRequest.ShippingTrackingNumber))
            {
                await _messageService.ShowAsync("Ship Tracking Number must be entered");
                IsRunning = false;
                return;
            }
            try
            {
                var response = await VelveRiaApiHelper.Models.ApiClient.Dispatch<VelveRiaApiHelper.Models.Response.NoContentResponse>(UpdateAcardRequest);

                // Only HTTP 200 counts as success; any other status, including other 2xx codes,
                // shows the update error.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    IsRunning = false;
                    await _messageService.ShowAsync("Acard marked as completed");

                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.UDOIndexPage());

                }
                else
                {
                    IsRunning = false;
                    await _messageService.ShowAsync("An error occurred when updating.");
                }

            }
            catch (Exception)
            {
                IsRunning = false;
                await _messageService.ShowAsync("An error occurred");
                return;
            }
        }

        public async Task<bool> BindModel(int lineId)
        {
            // The request is created before the fetch, so it exists even if loading the line then
            // throws.
            updateAcardRequest = new UpdateUDORequest() { LineID = lineId };

            var request = new GetSublineRequest() { Id = lineId };
            var response = await Api.ApiClient.Dispatch<Api.Responses.GetSingleAcardResponse>(request);
            _acard = response.Content;
            return true;
        }
    }
}
