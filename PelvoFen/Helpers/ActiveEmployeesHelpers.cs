/*
 * Calls the server to read active employees and to change employee records. Each method builds a
 * request and sends it with ApiClient.Dispatch, then either returns the response Content or
 * discards the response. Exceptions are caught and shown to the user as an alert with the full
 * exception text, so no method here rethrows.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelvoFen.Helpers
{
    public class ActiveEmployeesHelpers
    {
        /// <summary>
        /// After a failure this returns null, not an empty list, so callers must check for null
        /// before iterating.
        /// </summary>
        public async Task<List<ActiveEmployee>> GetActiveEmployees()
        {
            var apiRequest = new GetActiveEmployeesRequest();
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return response.Content;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - GetActiveEmployees", ex.ToString(), "Ok");
                return (null);
            }
        }


        /// <summary>
        /// The dispatch response is discarded, and any exception is swallowed after the alert. The
        /// returned Task therefore completes normally whether or not the record was stored, and
        /// callers cannot detect failure from it.
        /// </summary>
        public async Task AddEmployeeAttendanceRecord(DateTime date, int employeeId, int attendanceStatusId)
        {
            var apiRequest = new AddEmployeeAttendanceRequest()
            {
                date = date,
                employeeId = employeeId,
                attendanceStatusId = attendanceStatusId
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - AddEmployeeAttendanceRecord", ex.ToString(), "Ok");
                return;
            }
        }

        /// <summary>
        /// Behaves like AddEmployeeAttendanceRecord: failures only raise an alert and are invisible
        /// to the caller.
        /// </summary>
        public async Task ChangeEmployeeHomeWorkcenter(int employeeId, int workcenterId)
        {
            var apiRequest = new ChangeEmployeeHomeWorkcenterRequest()
            {
                employeeId = employeeId,
                workcenterId = workcenterId,
            };
            try
            {
                var response = await ApiClient.Dispatch(apiRequest);
                return;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error - ChangeEmployeeHomeWorkcenter", ex.ToString(), "Ok");
                return;
            }
        }
    }
}
