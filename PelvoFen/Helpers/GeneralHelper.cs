/*
 * Provides work center and server time lookups and decides whether a time study may start now.
 * GetWorkcenters and GetServerTime have no catch, so dispatch failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class GeneralHelper
    {
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();

        public async Task<List<WorkCenter>> GetWorkcenters()
        {
            var req = new GetWorkcenterListRequest();

            var resp = await ApiClient.Dispatch<GetWorkcenterListResponse>(req);

            return resp.Content.Workcenters;
        }

        public async Task<GetServerTimeResponse> GetServerTime()
        {
            var req = new GetServerTimeRequest();

            var resp = await ApiClient.Dispatch<GetServerTimeResponse>(req);

            return resp.Content;
        }

        /// <summary>
        /// Compares the server time of day against each schedule in App.Schedules. The start and
        /// end strings are parsed as TimeSpans, and both bounds are inclusive. The first window
        /// that contains the current time asks the user, and only choosing Override returns true.
        /// For example, a window of 12:00 to 12:30 blocks 12:15 but not 12:31. If no window
        /// matches, the method returns true.
        /// </summary>
        public async Task<bool> CanStartTimeStudy()
        {
            var now = (await TimeZoneHelper.GetServerTimeInTimeZone()).TimeOfDay;

            foreach (var sched in App.Schedules)
            {
                var startTime = TimeSpan.Parse(sched.startTime);
                var endTime = TimeSpan.Parse(sched.endTime);

                if (startTime <= now && now <= endTime)
                {
                    var res = await App.Current.MainPage.DisplayActionSheet(
                        "Timestudies cannot be started during breaks and lunch.", "Cancel", null,
                        new[]{ "Override","OK"});

                    if (res == "Override")
                        return true;
                    
                    return false;
                }


            }

            return true;
        }
    }
}
