/*
 * Fetches one named application setting through ApiClient.Dispatch. On any exception it shows the
 * exception text in an alert on the main page and returns null.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class SettingsHelper
    {
        public async Task<AppSetting> GetAppSetting(string name)
        {
            GetAppSettingRequest request = new GetAppSettingRequest()
            {
                Name = name
            };

            try
            {
                StatusResponse<AppSetting> response = await ApiClient.Dispatch<AppSetting>(request).ConfigureAwait(true);

                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetAppSetting", ex.ToString(), "Ok");
            }

            // This is reached only when the dispatch threw, so a null result means the lookup
            // failed after the alert was shown.
            return null;
        }
    }
}
