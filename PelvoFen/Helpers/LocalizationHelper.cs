/*
 * Loads translated UI text from the server and looks up one string for the device's chosen
 * language. GetLocalizations turns each server record into one English entry and one Spanish
 * entry. LocalizationText scans App.LocalizationRecords, a list of those same entries, matching on
 * key and on the language set in App.DeviceInfoData.
 */
using PelvoFen.API.Requests;
using PelvoFen.Api;
using PelvoFen.Api.Responses;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class LocalizationHelper
    {
        public async Task<List<LocalizationRecordLanguage>> GetLocalizations()
        {
            var getLocalizations = new GetLocalizationsRequest();

            try
            {
                StatusResponse<List<LocalizationRecord>> result = await ApiClient.Dispatch(getLocalizations);
                // Each server record yields two entries, so n records give 2n. The language names
                // set below are the values LocalizationText compares with the device preference.
                List<LocalizationRecordLanguage> ret = new List<LocalizationRecordLanguage>();
                foreach (var record in result.Content)
                {
                    ret.Add(new LocalizationRecordLanguage()
                    {
                        Type = record.type,
                        Description = record.description,
                        ControlKey = record.key,
                        LanguagePreference = "English",
                        LanguageText = record.englishText
                    });

                    ret.Add(new LocalizationRecordLanguage()
                    {
                        Type = record.type,
                        Description = record.description,
                        ControlKey = record.key,
                        LanguagePreference = "Espanol",
                        LanguageText = record.spanishText
                    });
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Only the exception message is shown here, and the caller gets null.
                await Application.Current.MainPage.DisplayAlert("Error - GetLocalizations", ex.Message, "Ok");
                return null;
            }
        }

        /// <summary>
        /// A linear scan that returns the first entry whose key and language both match. A missing
        /// list, or no match, gives an empty string.
        /// </summary>
        public string LocalizationText(string controlKey)
        {
            if (App.LocalizationRecords != null)
            {
                foreach (var record in App.LocalizationRecords)
                {
                    if (record.ControlKey == controlKey && record.LanguagePreference == App.DeviceInfoData.LanguagePreference)
                    {
                        return record.LanguageText;
                    }
                }
                return "";
            }
            
            return "";
        }


    }
}
