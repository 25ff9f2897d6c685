/*
 * Fetches a work center's break schedule with GET from api/Workcenter/breaks, reading a
 * List<WorkCenterSchedule>.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetWorkScheduleByWorkcenter:ApiRequest<List<WorkCenterSchedule>>
    {
        /// <summary>
        /// Not in the path here; ApiRequest decides how it reaches the server.
        /// </summary>
        public int workCenterId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/Workcenter/breaks";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
