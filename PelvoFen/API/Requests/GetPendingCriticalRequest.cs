/*
 * Fetches critical pending Acards with GET from api/SpecialAcard/Critical and reads the same
 * GetPendingAcardsByTypeResponse shape as the by-type request, with no filter properties.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetPendingCriticalRequest : ApiRequest<GetPendingAcardsByTypeResponse>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();


            builder.Path = "api/SpecialAcard/Critical";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
