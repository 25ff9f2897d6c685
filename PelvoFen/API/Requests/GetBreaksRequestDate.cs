using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Gets break records for a single date with GET from api/Breaks/get-by-date.
    /// </summary>
    public class GetBreaksRequestDate : ApiRequest<List<LunchRecord>>
    {
        /// <summary>
        /// The default comes from App.TORRONIXServerTime when the request is created, not from the
        /// device clock.
        /// </summary>
        public DateTime Date { get; set; } = App.TORRONIXServerTime.CurrentDateTime;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "/api/Breaks/get-by-date";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }

    }
}
