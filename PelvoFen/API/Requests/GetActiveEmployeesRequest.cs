/*
 * Fetches the active employee list with GET from /api/timestudy/employeeinfo, changing only the
 * path of the base builder and reading a List<ActiveEmployee>.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetActiveEmployeesRequest : ApiRequest<List<ActiveEmployee>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/timestudy/employeeinfo";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
