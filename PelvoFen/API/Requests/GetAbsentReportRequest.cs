/*
 * Defines a POST to api/clockin/absent that carries a date to endDate range and supervisorId,
 * typed on AttendanceEmployees.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetAbsentReportRequest : ApiRequest<AttendanceEmployees>
    {
        /// <summary>
        /// The two dates are not checked against each other here, so an endDate before date is
        /// passed on as given.
        /// </summary>
        public DateTime date { get; set; }
        public DateTime endDate { get; set; }
        public int supervisorId { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/clockin/absent";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }

}
