/*
 * Fetches UDOs with GET from api/billing/udos, taking its builder from Settings rather than the
 * base class and reading a GetUDOresponse.
 */
using VelveRiaApiHelper.Models.Response;
using PelvoFen.Helpers;
using System;
using System.Net.Http;


namespace PelvoFen.Api.Requests
{
    public class GetUDOsRequest : ApiRequest<GetUDOresponse>
    {
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
        protected override UriBuilder GetUriBuilder()
        {

            var builder = Settings.builder;      

            builder.Path = "api/billing/udos";

            return builder;
        }
    }
}
