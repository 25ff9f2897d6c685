/*
 * Sends employee, clock-in/out, time statistics and work chart requests to the server. Most
 * methods return the response Content and turn exceptions into an alert plus null. The clock calls
 * instead return the whole dispatch result, and UpdateEmployee has no catch, so its exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using PelvoFen.API.Requests;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Newtonsoft.Json;
using Syncfusion.Data;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class EmployeeHelper
    {
        public async Task<Employees> GetAllUsers()
        {
            var req = new GetUsersRequest{};

            try
            {
                var resp = await ApiClient.Dispatch<Employees>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetAllUsers", e.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Copies five fields of the employee into the request and returns the full StatusResponse
        /// wrapper, so the caller sees the status as well as the content.
        /// </summary>
        public async Task<StatusResponse<StatusResponse>> UpdateEmployee(Employee employee)
        {
            var req = new UpdateEmployeeRequest
            {
                Id = employee.id,
                Username = employee.username,
                IsActive = employee.isActive,
                HomeWorkcenterId = employee.homeWorkcenterId,
                EmployeeNumber = employee.employeeNumber,
            };

            return await ApiClient.Dispatch<StatusResponse>(req);

        }

        /// <summary>
        /// Returns the dispatch result itself rather than its Content, so callers read the status
        /// from it. ClockEmployeeIn follows the same shape.
        /// </summary>
        public async Task<StatusResponse> ClockEmployeeOut(int employeeId)
        {
            var req = new ClockEmployeeOutRequest{ EmployeeId = employeeId};

            try
            {
                return await ApiClient.Dispatch<StatusResponse>(req);
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - ClockEmployeeOut", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<StatusResponse> ClockEmployeeIn(int employeeId)
        {
            var req = new ClockEmployeeInRequest { EmployeeId = employeeId };

            try
            {
                return await ApiClient.Dispatch<StatusResponse>(req);
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - ClockEmployeeIn", e.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Only the date goes to the server. The supervisor group filter runs here on the returned
        /// list, and the employees that pass are sorted by Username.
        /// </summary>
        public async Task<List<EmployeeTimeStats>> GetEmployeeTimeStats(DateTime date, string supervisorGroup)
        {
            List<EmployeeTimeStats> stats = new List<EmployeeTimeStats>();

            var req = new GetEmployeeTimeStatsRequest { RequestDate = date};

            try
            {
                var resp = await ApiClient.Dispatch<List<EmployeeTimeStats>>(req);

                foreach (var emp in resp.Content)
                {
                    // Employees with no work centers are skipped. Only the first work center's
                    // SupervisorGroup is compared, using case-sensitive string equality. For
                    // example, with group "X", an employee whose work centers are [X] is kept, one
                    // with [] is dropped, and one with [Y, X] is dropped.
                    if (emp.wc.Count() > 0)
                    {
                        if (emp.wc[0].SupervisorGroup == supervisorGroup)
                            stats.Add(emp);
                    }
                    


                }


                return stats.OrderBy(x => x.Username).ToList();
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetEmployeeTimeStats", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<WorkChartRecord>> GetWorkChart(DateTime date)
        {
            var req = new GetWorkChartRequest {Date =  date};

            try
            {
                var resp = await ApiClient.Dispatch<List<WorkChartRecord>>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetWorkChart", e.ToString(), "Ok");
                return null;
            }
        }


    }
}
