/*
 * Fetches wood raw materials with GET from api/billing/wood, reading a RawMaterials object; the
 * parameterless constructor does no work of its own, and only the base builder's path changes.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;





namespace PelvoFen.Api.Requests
{
    public class GetRawMaterialsWoodRequest : ApiRequest<RawMaterials>
    {

        public GetRawMaterialsWoodRequest()
        {

        }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/billing/wood";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
