/*
 * Fetches drops with GET from api/billing/drops using the Settings builder, reading a
 * GetDropsResponse.
 */
using System;
using VelveRiaApiHelper.Models.Response;
using PelvoFen.Helpers;
using System.Net.Http;
using VelveRiaApiHelper.Models.Request;
using Newtonsoft.Json;
using Requests = PelvoFen.Api.Requests;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// The Requests alias names this namespace's ApiRequest explicitly, since
    /// VelveRiaApiHelper.Models.Request is imported as well.
    /// </summary>
    public class GetDropsRequest : Requests.ApiRequest<GetDropsResponse>
    {

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
        protected override UriBuilder GetUriBuilder()
        {

            var builder = Settings.builder;

            builder.Path = "api/billing/drops";

            return builder;
        }




    }
}
