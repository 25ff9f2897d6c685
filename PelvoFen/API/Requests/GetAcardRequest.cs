/*
 * Requests Acard records with GET from api/billing/acards, reusing the base builder and changing
 * only its path; the reply is read as GetAcardResponse.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetAcardRequest : ApiRequest<GetAcardResponse>
    {
        /// <summary>
        /// Not referenced in this class; ApiRequest decides how these are sent.
        /// </summary>
        public string Acard { get; set; }
        public string IntlPart { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            
            builder.Path = "api/billing/acards";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
