/*
 * Describes a POST that asks for TimeStudyDetails by supervisor, with Supervisor and Date as its
 * values. GetUriBuilder reuses the base builder and swaps in the path, and GetHttpMethod fixes the
 * verb.
 */
using System;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetTimeStudyDetailsBySupervisorRequest : ApiRequest<TimeStudyDetails>
    {
        public string Supervisor { get; set; }
        public DateTime Date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "/api/TimeStudy/timestudies-by-supervisor";
            return builder;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
