/*
 * Fetches time studies for review from api/timestudy/review with ApiRequest's default verb,
 * reading a GetTimestudiesForReviewResponse.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetTimestudiesForReviewRequest : ApiRequest<GetTimestudiesForReviewResponse>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/timestudy/review";
            return builder;
        }

        /// <summary>
        /// These filters default to empty strings rather than null.
        /// </summary>
        public string Acard { get; set; } = "";

        public string PONum { get; set; } = "";

        public string IntlPart { get; set; } = "";
    }
}
