/*
 * Records shipments against a single UDO. The constructor seeds a detail request with the UDO id,
 * copies the remaining quantity, and builds a header describing its card; SaveCommand runs
 * SaveClicked. SaveClicked checks the entered quantity and UPS number, sends the detail, and then
 * lowers RemainingQty and clears the entry fields for the next shipment. When the server reports
 * no quantity left, it navigates back to the root page.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using VelveRiaApiHelper.Models.Dto;
using VelveRiaApiHelper.Models.Request;
using VelveRiaApiHelper.Models.Response;
using PelvoFen.Api.ViewModels;
using AddUDODetailRequest = PelvoFen.Api.Requests.AddUDODetailRequest;
using Xamarin.Forms;

namespace PelvoFen.ViewModels
{
    public class UDOAcardViewModel : BaseViewModel
    {
        private AcardHeader _selectedAcardHeader;
        private UDODto _udo;
        private AddUDODetailRequest _udoDetail;
        private bool _acardHeaderSelected;
        public Command SetAcardCommand { get; set; }
        public Command SaveCommand { get; set; }
        
        #region Getters / Setters
        public AcardHeader SelectedAcardHeader { get => _selectedAcardHeader; set { _selectedAcardHeader = value; OnPropertyChanged(nameof(SelectedAcardHeader)); } }
        public int _remainingQty { get; set; }
        public int RemainingQty { get => _remainingQty; set { _remainingQty = value; OnPropertyChanged(nameof(RemainingQty)); } }
        public UDODto UDO { get => _udo; set { _udo = value; OnPropertyChanged(nameof(UDO)); } }
        public AddUDODetailRequest UDODetail { get => _udoDetail; set { _udoDetail = value; OnPropertyChanged(nameof(UDODetail)); } }
        public bool AcardHeaderSelected { get => _acardHeaderSelected; set { _acardHeaderSelected = value; OnPropertyChanged(nameof(AcardHeaderSelected)); } }

        #endregion

        #region Constructors

        public UDOAcardViewModel(UDODto udo)
        {
            UDO = udo;
            UDODetail = new AddUDODetailRequest
            {
                UDOId = udo.Id
            };
            RemainingQty = udo.RemainingQuantity;
            // Marked as selected because the header is built from the UDO's own card fields just
            // below.
            AcardHeaderSelected = true;
            SelectedAcardHeader = new AcardHeader
            {
                Id = udo.AcardHeaderId,
                ACARD_NUM_REF = udo.Acard_Num_Ref,
                Intl_Part = udo.Intl_Part,
                PO_Num = udo.PO_Num
            };
            SaveCommand = new Command(SaveClicked);
        }
        #endregion

        #region Methods

        /// <summary>
        /// The quantity check runs before the UPS check. For example, with RemainingQty 10, a
        /// Quantity of 12 is rejected and a Quantity of 4 is sent. Being async void, callers cannot
        /// await it.
        /// </summary>
        public async void SaveClicked()
        {
            IsRunning = true;
            if (RemainingQty < UDODetail.Quantity)
            {
                IsRunning = false; 
                await _messageService.ShowAsync("Qty can't be greater than remaining qty");
                return;
            }
            if (string.IsNullOrEmpty(UDODetail.UPSNumber))
            {
                IsRunning = false; 
                await _messageService.ShowAsync("UPS Number can't be blank");
                return;
            }
            try
            {
                StatusResponse<AddUDODetailResponse> result = await VelveRiaApiHelper.Models.ApiClient.Dispatch(UDODetail);
                if (result.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    IsRunning = false;
                    await _messageService.ShowAsync($"An error occurred when saving: {result.Message}");
                    return;
                }
                // QuantityRemaining comes from the server response, not from the local
                // RemainingQty.
                if (result.Content.QuantityRemaining == 0)
                {
                    await _messageService.ShowAsync("UDO entered successuflly");
                    IsRunning = false;
                    await Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                IsRunning = false;
                await _messageService.ShowAsync($"UDO added successfully. {result.Content.QuantityRemaining.ToString()} remaining.");
                // The local count is reduced by the entered quantity, for example 10 - 4 = 6. The
                // explicit notification is needed because only fields of the same UDODetail object
                // changed, so its setter never ran.
                RemainingQty -= UDODetail.Quantity;
                UDODetail.Quantity = 0;
                UDODetail.UPSNumber = "";
                OnPropertyChanged(nameof(UDODetail));
            }
            catch (System.Exception)
            {
 
                IsRunning = false;
                await _messageService.ShowAsync($"An error occurred");
            }
        }

        /// <summary>
        /// Records whether a header was selected and then replaces it with an empty header, so
        /// AcardHeaderSelected reflects the state before the reset.
        /// </summary>
        public void SetPage()
        {
            AcardHeaderSelected = SelectedAcardHeader == null ? false : true;
            SelectedAcardHeader = new AcardHeader();
        }
        #endregion
    }
}
