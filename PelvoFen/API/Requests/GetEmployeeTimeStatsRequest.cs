/*
 * Defines a POST to /api/Reports/get-time-chart that carries RequestDate, typed on a list of
 * EmployeeTimeStats.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetEmployeeTimeStatsRequest : ApiRequest<List<EmployeeTimeStats>>
    {
        /// <summary>
        /// The full DateTime is kept, including the time of day; nothing here trims it to a date.
        /// </summary>
        public DateTime RequestDate { get; set; }
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"/api/Reports/get-time-chart";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }

    }
}
