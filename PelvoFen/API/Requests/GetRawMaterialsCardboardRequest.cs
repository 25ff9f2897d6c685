/*
 * Fetches cardboard raw materials with GET from api/billing/cardboard, reading a RawMaterials;
 * GetRawMaterialsWoodRequest reads the same type from the wood path.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetRawMaterialsCardboardRequest : ApiRequest<RawMaterials>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/billing/cardboard";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }


    }
}
