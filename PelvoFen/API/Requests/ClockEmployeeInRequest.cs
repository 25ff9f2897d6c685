/*
 * Clocks an employee in by posting the employee id as JSON to api/timestudy/clockin, and reads a
 * success as StatusResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    public class ClockEmployeeInRequest : ApiRequest<StatusResponse>
    {
        public int EmployeeId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/clockin";

            return ub;
        }

        /// <summary>
        /// Explicit POST, matching the inherited default.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
