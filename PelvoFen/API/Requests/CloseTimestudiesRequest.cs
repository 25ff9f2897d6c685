/*
 * Posts a list of time studies as JSON to api/timestudy/close and reads a successful reply as a
 * string.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Models;
    using System;
    using System.Collections.Generic;

    public class CloseTimestudiesRequest : ApiRequest<string>
    {
        public List<TimeStudy> Timestudies { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/close";

            return ub;
        }
    }
}
