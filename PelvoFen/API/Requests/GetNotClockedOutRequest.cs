/*
 * Defines a POST to api/clockin/auto-clockouts that carries a Date to endDate range and
 * supervisorId, typed on TimeClockTransactions.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetNotClockedOutRequest : ApiRequest<TimeClockTransactions>
    {
        public DateTime Date { get; set; }
        public DateTime endDate { get; set; }
        public int supervisorId { get; set; }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }

        protected override System.UriBuilder GetUriBuilder()
        {
            // The builder comes from Settings.builder rather than from base.GetUriBuilder().
            var builder = Settings.builder;
            builder.Path = $"api/clockin/auto-clockouts";
            return builder;
        }
    }

}
