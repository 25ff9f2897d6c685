/*
 * Fetches one Acard subline by Id with GET from api/SpecialAcard/subline, reading a
 * GetSingleAcardResponse.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetSublineRequest : ApiRequest<GetSingleAcardResponse>
    {
        /// <summary>
        /// Not part of the path here; ApiRequest decides how it is sent.
        /// </summary>
        public int Id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/SpecialAcard/subline";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
