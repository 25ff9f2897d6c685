/*
 * Fetches the list of apps from the server through ApiClient.Dispatch and returns the response
 * Content. On any exception, including one raised while reading Content, it shows the exception
 * text in an alert and returns null instead of a list.
 */
using PelvoFen.API.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.Api.Responses;

namespace PelvoFen.Helpers
{
    public class AppHelper
    {
        public async Task<List<Apps>> GetApps()
        {
            var apiRequest = new GetAppsRequests();
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - GetApps", ex.ToString(), "Ok");
                return (null);
            }
        }
    }
}
