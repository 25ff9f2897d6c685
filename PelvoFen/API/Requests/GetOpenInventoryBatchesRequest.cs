/*
 * Fetches open inventory batches with GET from api/inventory/getopenbatches, reading a
 * List<InventoryBatch>; only the path of the base builder is changed.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetOpenInventoryBatchesRequest : ApiRequest<List<InventoryBatch>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/inventory/getopenbatches";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
