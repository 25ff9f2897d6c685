/*
 * Loads work centers and their schedules from the API and derives a supervisor list from the work
 * centers. Failed requests show the exception text in an alert on the main page and return null.
 * GetSupervisors depends on GetWorkCenters, so a failed load gives an empty supervisor list and an
 * alert.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class WorkCenterHelper
    {
        public async Task<List<WorkCenter>> GetWorkCenters()
        {
            var request = new GetWorkcenterListRequest();

            try
            {
                var response = await ApiClient.Dispatch<GetWorkcenterListResponse>(request);
                return response.Content.Workcenters;

            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<WorkCenterSchedule>> GetWorkSchedules(int workCenterId)
        {
            var request = new GetWorkScheduleByWorkcenter()
            {
                workCenterId = workCenterId
            };
            try
            {
                var response = await ApiClient.Dispatch<List<WorkCenterSchedule>>(request);

                // Schedules are sorted by StartTimeWarning, earliest first.
                return response.Content.OrderBy(x => x.StartTimeWarning).ToList();
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetWorkSchedules", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<string>> GetSupervisors()
        {
            var workCenters = await GetWorkCenters();

            // Treating a failed load as an empty list lets the LINQ below run and return an empty
            // result instead of throwing.
            if (workCenters == null)
            {
                workCenters = new List<WorkCenter>();
            }

            // Distinct reduces work centers that share a supervisor group to one entry; for
            // example groups A, B, A give A, B.
            var supervisors = workCenters.OrderBy(x => x.SupervisorGroup).Select(x => x.SupervisorGroup).Distinct().ToList();
            // These three group names are dropped from the list; the matches are exact and
            // case-sensitive.
            supervisors.Remove(supervisors.FirstOrDefault(x => x == "LUNCH"));
            supervisors.Remove(supervisors.FirstOrDefault(x => x == "BREAK"));
            supervisors.Remove(supervisors.FirstOrDefault(x => x == "Indirect"));
            return supervisors.OrderBy(x => x).ToList();

        }
    }
}
