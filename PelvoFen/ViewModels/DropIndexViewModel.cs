/*
 * Loads all drops from the API into Drops, then exposes a narrowed view in FilteredList for
 * binding. FillPage must complete successfully before FilterList, which reads Drops and throws
 * while it is null. IsRunning is cleared on every path.
 */
using VelveRiaApiHelper.Models.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace PelvoFen.ViewModels
{
    public class DropIndexViewModel : BaseViewModel
    {
        public List<DropDto> _drops;
        public List<DropDto> _filteredList;

        private DropDto _selectedAcard { get; set; }

        public DropDto SelectedAcard
        {
            get { return _selectedAcard; }
            set { _selectedAcard = value; OnPropertyChanged("SelectedAcard"); }
        }
        public List<DropDto> Drops
        {
            get
            {
                return _drops;
            }
            set
            {
                _drops = value;
                OnPropertyChanged("Drops");
            }
        }
        public List<DropDto> FilteredList
        {
            get
            {
                return _filteredList;
            }
            set
            {
                _filteredList = value;
                OnPropertyChanged("FilteredList");
            }
        }
        public DropIndexViewModel()
        {

        }

        /// <summary>
        /// Returns true only on HTTP 200; any other status or any exception returns false and
        /// leaves Drops as it was.
        /// </summary>
        public async Task<bool> FillPage()
        {
            try
            {
                IsRunning = true;
                var request = new Api.Requests.GetDropsRequest();
                var response = await Api.ApiClient.Dispatch(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    IsRunning = false;
                    Drops = response.Content.Drops;
                    // Both properties now reference the same list, so the view starts unfiltered.
                    FilteredList = Drops;
                    return true;
                }
                IsRunning = false;
                return false;

            }
            catch (Exception ex)
            {
                IsRunning = false;
                return false;
            }
        }

        public async void FilterList(string intlpart)
        {
            // Drops with a null IntlPart are skipped, matching is case-insensitive substring, and
            // at most 25 results are kept; a null or empty term yields the first 25 non-null
            // entries. For example, "ab" matches "XAB1".
            var list = Drops.AsQueryable().Where(x => x.IntlPart != null && (string.IsNullOrEmpty(intlpart) || x.IntlPart.ToLower().Contains(intlpart.ToLower()))).Take(25).ToList();
            FilteredList = list;
        }
    }
}
