/*
 * Each Get method awaits one fetch and stores the result in its matching property. Every property
 * starts as an empty container, so readers never see null before a load. A null result keeps the
 * previous value instead of clearing it, so an empty or failed reload still shows the last report.
 * The three methods set separate properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.API.Requests;
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;

namespace PelvoFen.Classes
{
    /// <summary>
    /// Loads the attendance exceptions of a supervisor's employees: who did not clock in, who was
    /// clocked out automatically, and the study records that run past a clock-out.
    /// </summary>
    public class AttendanceReportEmployees
    {
        /// <summary>
        /// One helper instance is shared by every instance of this class.
        /// </summary>
        private static readonly AttendanceHelper AttendanceHelper = new AttendanceHelper();

        public AttendanceEmployees NoClockInEmployees { get; private set; } = new AttendanceEmployees { Data = new List<AttendanceEmployees.AttendanceEmployee>() };
        public TimeClockTransactions NoClockOutEmployees { get; private set; } = new TimeClockTransactions();
        public List<TransactionPastClockOut> TransactionsPastClockOut { get; private set; } = new List<TransactionPastClockOut>();

        public async Task GetNoClockInReport(int supervisorId, DateTime from, DateTime to)
        {
            // The helper takes the date range first and the supervisor id last, which is the
            // reverse of this method's parameter order.
            NoClockInEmployees = await AttendanceHelper.GetNotClockedIn(from, to, supervisorId) ?? NoClockInEmployees;
        }

        public async Task GetNoClockOutReport(int supervisorId, DateTime from, DateTime to)
        {
            NoClockOutEmployees = await AttendanceHelper.GetNotClockedOut(from, to, supervisorId) ?? NoClockOutEmployees;
        }

        public async Task GetTransactionsPastClockOut(DateTime date)
        {
            // Unlike the other two reports, this one takes a single date and no supervisor, and it
            // calls ApiClient directly rather than the helper.
            var response = await ApiClient.Dispatch(new GetTransactionPastClockOutRequest { date = date });
            TransactionsPastClockOut = response.Content ?? TransactionsPastClockOut;
        }
    }
}
