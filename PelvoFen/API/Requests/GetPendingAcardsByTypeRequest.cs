/*
 * Fetches pending Acards of one type with GET from api/SpecialAcard/Pending, reading a
 * GetPendingAcardsByTypeResponse.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetPendingAcardsByTypeRequest:ApiRequest<GetPendingAcardsByTypeResponse>
    {
        /// <summary>
        /// Not referenced in this class; how it reaches the server is up to ApiRequest.
        /// </summary>
        public int TypeId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();


            builder.Path = "api/SpecialAcard/Pending";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
