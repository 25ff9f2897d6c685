/*
 * Fetches on-hand wood inventory with GET from api/Inventory/wood-on-hand, reading a
 * List<OHInventory>; it has no properties, so nothing narrows the request.
 */
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetOHInventoryRequest:ApiRequest<List<OHInventory>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/Inventory/wood-on-hand";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
