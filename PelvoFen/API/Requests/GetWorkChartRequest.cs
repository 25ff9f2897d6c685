/*
 * Describes a POST to the reports get-workchart path for one Date, expecting a list of
 * WorkChartRecord rows. The base builder is reused with only its path replaced, and the verb is
 * fixed.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class GetWorkChartRequest : ApiRequest<List<WorkChartRecord>>
    {
        public DateTime Date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/reports/get-workchart";
            return builder;
        }


        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
