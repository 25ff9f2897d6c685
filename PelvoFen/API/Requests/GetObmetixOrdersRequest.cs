/*
 * Builds on the base builder, replacing only its path, and reads the reply as a
 * List<ObmetixOrder>; the class has no properties, so it adds no filter to the request.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Gets supplier orders with GET from /api/Obmetix/orders.
    /// </summary>
    public class GetObmetixOrdersRequest: ApiRequest<List<ObmetixOrder>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Obmetix/orders";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
