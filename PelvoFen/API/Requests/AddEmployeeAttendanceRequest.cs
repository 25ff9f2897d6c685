/*
 * Uses the base https host URI with a fixed path and an explicit POST, so date, employeeId and
 * attendanceStatusId go out in the JSON body rather than as query parameters.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    /// <summary>
    /// Records one employee's attendance status for a date.
    /// </summary>
    public class AddEmployeeAttendanceRequest : ApiRequest<StatusResponse>
    {
        public DateTime date { get; set; }
        public int employeeId { get; set; }
        public int attendanceStatusId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/account/attendance";

            return ub;
        }

        /// <summary>
        /// This is the same as the base default, and it pins POST because a GET would move the
        /// fields into the query string.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
