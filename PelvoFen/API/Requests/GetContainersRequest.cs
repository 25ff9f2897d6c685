/*
 * Fetches containers with GET from api/billing/containers, reading a Containers object; the class
 * has no properties of its own to filter by.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetContainersRequest : ApiRequest<Containers>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/billing/containers";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
