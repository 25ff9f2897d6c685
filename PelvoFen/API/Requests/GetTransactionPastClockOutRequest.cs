/*
 * Describes a POST to the review-by-date path, carrying one date and expecting a list of
 * TransactionPastClockOut records. Only the path of the base builder is replaced, and the verb is
 * fixed at POST.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class GetTransactionPastClockOutRequest : ApiRequest<List<TransactionPastClockOut>>
    {
        public DateTime date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/review-by-date";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
