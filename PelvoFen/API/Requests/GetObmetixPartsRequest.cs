/*
 * Replaces only the path on the base builder and reads the reply as a List<ObmetixPart>; with no
 * properties of its own, the class adds nothing to narrow what the endpoint returns.
 */
using PelvoFen.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Gets all supplier parts with GET from /api/Obmetix/all.
    /// </summary>
    public class GetObmetixPartsRequest : ApiRequest<List<ObmetixPart>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Obmetix/all";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
