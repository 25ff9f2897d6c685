/*
 * Lists UDOs. FillPage fetches all of them into Drops and shows the full set through FilteredList,
 * and FilterList narrows that view by part, PO and card number, keeping at most 25 matches.
 * IsRunning is cleared on every path out of FillPage.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using VelveRiaApiHelper.Models.Dto;
using VelveRiaApiHelper.Models.Response;
using PelvoFen.Api.ViewModels;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.ViewModels
{
    public class UDOIndexViewModel : BaseViewModel
    {
        #region Variables
        public List<UDODto> _drops;
        public List<UDODto> _filteredList;
        private UDODto _selectedAcard { get; set; }
        #endregion

        #region Getters / Setters

        public UDODto SelectedAcard { get => _selectedAcard; set { _selectedAcard = value; OnPropertyChanged(nameof(SelectedAcard)); } }
        public List<UDODto> Drops { get => _drops; set { _drops = value; OnPropertyChanged(nameof(Drops)); } }
        public List<UDODto> FilteredList { get => _filteredList; set { _filteredList = value; OnPropertyChanged(nameof(FilteredList)); } }
        #endregion


        #region Constructors
        public UDOIndexViewModel()
        {
            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only on an OK response; a non-OK status or any exception gives false, and
        /// the lists are left unchanged.
        /// </summary>
        public async Task<bool> FillPage()
        {
            try
            {
                IsRunning = true;
                GetUDOsRequest request = new GetUDOsRequest();
                StatusResponse<GetUDOresponse> response = await ApiClient.Dispatch(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    IsRunning = false;
                    Drops = response.Content.UDOs;
                    FilteredList = Drops;
                    return true;
                }
                IsRunning = false;
                return false;
            }
            catch(Exception e)
            {
                IsRunning = false;
                return false;
            }
        }

        
        public async void FilterList(string intlpart, string poNum, string acardNum)
        {
            // Field values are lowercased but the search terms are compared as passed in. An empty
            // or null term skips its field, so three empty terms return the first 25 UDOs.
            var list = Drops.AsQueryable().Where(x =>
            (string.IsNullOrEmpty(intlpart) || x.Intl_Part.ToLower().Contains(intlpart))
            && (string.IsNullOrEmpty(poNum) || x.PO_Num.ToLower().Contains(poNum))
            && (string.IsNullOrEmpty(acardNum) || x.Acard_Num_Ref.ToLower().Contains(acardNum))
            ).Take(25).ToList();

            FilteredList = list;
        }
        #endregion
    }
}
