/*
 * Gets the server clock through two API requests, one returning a DateTime and one a string that
 * is parsed. If a request fails, either method falls back to
 * App.TORRONIXServerTime.CurrentDateTime and shows no alert. A separate method shifts a time by
 * one hour when the device's standard time zone name matches a constant.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class TimeZoneHelper
    {
        private const string DesiredTimeZone = "CST";

        public async Task<DateTime> GetServerTime()
        {
            var request = new GetServerTimeRequest();

            try
            {
                var response = await ApiClient.Dispatch<GetServerTimeResponse>(request);

                return response.Content.ServerDate;
            }
            catch (Exception e)
            {
                return App.TORRONIXServerTime.CurrentDateTime;
            }
        }

        public async Task<DateTime> GetServerTimeString()
        {
            var request = new GetServerTimeStringRequest();

            try
            {
                var response = await ApiClient.Dispatch<ServerTimeString>(request);

                // Convert.ToDateTime parses with the current culture, so the server string must be
                // in a format that culture accepts, or the fallback time is returned.
                return Convert.ToDateTime(response.Content.ServerDateTime);
            }
            catch (Exception e)
            {
                return App.TORRONIXServerTime.CurrentDateTime;
            }
        }

        public DateTime ConvertToTimeZone(DateTime theDateTime)
        {
            var localTimeZone = System.TimeZone.CurrentTimeZone;
            // Only an exact match of the standard name adds one hour; for example 14:00 becomes
            // 15:00. Any other zone name returns the input unchanged.
            var theDateTimeInTimeZone = (localTimeZone.StandardName == DesiredTimeZone)
                                            ? theDateTime.Add(new TimeSpan(1, 0, 0))
                                            : theDateTime;
            return theDateTimeInTimeZone;
        }

        public async Task<DateTime> GetServerTimeInTimeZone()
        {
            return await GetServerTime();
        }

        public async Task<DateTime> GetServerTimeStringInTimeZone()
        {
            return await GetServerTimeString();
        }
    }
}
