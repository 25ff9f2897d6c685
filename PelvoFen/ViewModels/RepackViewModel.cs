/*
 * Drives a repack screen. FillPage loads card types and the user's pending cards, then splits them
 * into cards the current user holds and all others, each capped at 25. FilterList narrows the
 * visible list by search text. AcardSelected and AcardDeselected add a card to, or remove it from,
 * an employee time entry through the API. Setting FilteredList also rebuilds AcardLines, so the
 * selectable wrappers stay in step with the visible list. AcardDeselected reads
 * ActiveEmployeeTime, which must be set before it is called.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Api.ViewModels;
using VelveRiaApiHelper.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace PelvoFen.ViewModels
{
    public class RepackViewModel : BaseViewModel
    {
        public RepackViewModel()
        {
        }

        #region Variables
        private GetPendingRepackRequest pendingAcardRequest;
        private GetPendingAcardsByTypeResponse acards;
        /// <summary>
        /// Private auto-properties serve as the backing stores for the two selection properties.
        /// </summary>
        private AcardLine _selectedAcard { get; set; }
        private AcardLine _selectedMyAcard { get; set; }
        private GetActiveEmployeeTimeResponse activeEmployeeTime;
        public List<AcardLine> _dataList;
        public List<AcardLine> _filteredList;
        private string _elapsedTime;
        private List<GetAcardTypeResponse> acardTypes;
        public List<AcardLine> _myActiveCards;
        #endregion
        #region Properties
        public AcardLine SelectedAcard { get => _selectedAcard; set { _selectedAcard = value; OnPropertyChanged(nameof(SelectedAcard)); } }
        public AcardLine SelectedMyAcard { get => _selectedMyAcard; set { _selectedMyAcard = value; OnPropertyChanged(nameof(SelectedMyAcard)); } }
        public GetPendingRepackRequest PendingAcardRequest { get => pendingAcardRequest; }
        public GetPendingAcardsByTypeResponse Acards { get => acards; }
        /// <summary>
        /// The setter raises a change notification for IsRunning, not for ActiveEmployeeTime
        /// itself.
        /// </summary>
        public GetActiveEmployeeTimeResponse ActiveEmployeeTime
        {
            get => activeEmployeeTime; set
            {
                activeEmployeeTime = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }
        public string ElapsedTime { get => _elapsedTime; set { _elapsedTime = value; OnPropertyChanged(nameof(ElapsedTime)); } }
        public List<AcardLine> DataList { get => _dataList; set { _dataList = value; OnPropertyChanged(nameof(DataList)); } }
        /// <summary>
        /// Each line is wrapped with its IsSelected and SelectedBy values taken at assignment time,
        /// so the wrappers are refreshed only when FilteredList is assigned again.
        /// </summary>
        public List<AcardLine> FilteredList { get => _filteredList; set { _filteredList = value; AcardLines = value.Select(x => new SelectableData<AcardLine> { Item = x, IsSelected = x.IsSelected, SelectedBy = x.SelectedBy }).ToList(); OnPropertyChanged(nameof(FilteredList)); } }
        public List<SelectableData<AcardLine>> AcardLines { get; private set; } = new List<SelectableData<AcardLine>>();
        public List<AcardLine> MyActiveCards { get => _myActiveCards; set { _myActiveCards = value; OnPropertyChanged(nameof(MyActiveCards)); } }
        public List<GetAcardTypeResponse> AcardTypes { get => acardTypes; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the raw response; FillPage reads its Content without checking the status code.
        /// </summary>
        public async Task<StatusResponse<List<GetAcardTypeResponse>>> GetAcardTypes()
        {
            GetAcardTypeRequest request = new GetAcardTypeRequest();
            return await ApiClient.Dispatch(request);
        }

        /// <summary>
        /// Card types are fetched first regardless of outcome; the result is true only when the
        /// pending-card request returns OK.
        /// </summary>
        public async Task<bool> FillPage()
        {
            acardTypes = (await GetAcardTypes()).Content;
            
            pendingAcardRequest = new GetPendingRepackRequest()
            {
                username = App.DeviceInfoData.User.username
            };

            StatusResponse<GetPendingAcardsByTypeResponse> response = await ApiClient.Dispatch(pendingAcardRequest);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                acards = response.Content;
                var page = true;
                // Assigning empty lists first raises change notifications with empty data before
                // the real lists replace them.
                DataList = new List<AcardLine>();
                FilteredList = new List<AcardLine>();
                DataList = response.Content.Acards;
                // For example, with 40 pending cards of which 30 are held by the user,
                // MyActiveCards gets the first 25 of those 30 and FilteredList gets the other 10.
                MyActiveCards = response.Content.Acards.Where(x => x.SelectedBy == App.DeviceInfoData.User.username).Take(25).ToList();
                FilteredList = DataList.Where(x => x.SelectedBy != App.DeviceInfoData.User.username).Take(25).ToList();
                return page;
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the created employee time entry, or 0 when the call returns a non-OK
        /// status.
        /// </summary>
        public async Task<int> AcardSelected(int lineId)
        {
            CreateEmployeeTimeRequest request = new CreateEmployeeTimeRequest
            {
                AcardId = lineId,
                EmployeeName = App.DeviceInfoData.User.username
            };

            // This dispatch goes through the VelveRiaApiHelper client, not the PelvoFen one used
            // elsewhere in this class.
            var response = await VelveRiaApiHelper.Models.ApiClient.Dispatch(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content.EmployeeTime.Id;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// True only when the removal call returns OK; the entry id comes from ActiveEmployeeTime.
        /// </summary>
        public async Task<bool> AcardDeselected(int lineId)
        {
            RemoveAcardFromEmployeeTimeRequest request = new RemoveAcardFromEmployeeTimeRequest
            {
                EmployeeTimeId = ActiveEmployeeTime.EmployeeTime.Id,
                AcardId = lineId
            };

            var response = await ApiClient.Dispatch(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Filters run over all of DataList, not just FilteredList, so cards this user already
        /// holds can also match. Both the field values and the search terms are lowercased, so
        /// matching ignores case.
        /// </summary>
        public void FilterList(string acard, string po, string intlpart)
        {
            // An empty or null term skips its field. For example, acard "ab" with the other terms
            // empty keeps the first 25 cards whose Acard_Num_Ref contains "ab" in any case.
            var list = DataList.AsQueryable().Where(x =>
            (string.IsNullOrEmpty(acard) || x.Acard_Num_Ref.ToLower().Contains(acard.ToLower()))
            && (string.IsNullOrEmpty(po) || x.PO_Num.ToLower().Contains(po.ToLower()))
            && (string.IsNullOrEmpty(intlpart) || x.Intl_Part.ToLower().Contains(intlpart.ToLower()))
            ).Take(25).ToList();

            FilteredList = list;
        }

        #endregion
    }
}
