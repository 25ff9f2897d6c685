/*
 * Fetches the active time studies with GET from /api/timestudy/active, changing only the path of
 * the base builder and reading a List<ActiveTimeStudy>.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetActiveTimestudiesRequest : ApiRequest<List<ActiveTimeStudy>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/timestudy/active";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
