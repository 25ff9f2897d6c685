/*
 * Fetches time studies by status from api/timestudy/timestudies-by-status with ApiRequest's
 * default verb; the class is internal.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    class GetTimestudyListRequest : ApiRequest<GetTimeStudiesResponse>
    {
        public int StatusId { get; set; }
        /// <summary>
        /// WorkcenterId and Date are nullable, so they can be left unset; StatusId defaults to 0.
        /// </summary>
        public int? WorkcenterId { get; set; }
        public DateTime? Date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/timestudy/timestudies-by-status";
            return builder;
        }
    }
}
