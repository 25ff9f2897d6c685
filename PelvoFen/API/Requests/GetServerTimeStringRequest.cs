/*
 * Fetches the server time in string form with GET from api/timestudy/server-time-string, reading a
 * ServerTimeString; only the base builder's path is replaced.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetServerTimeStringRequest : ApiRequest<ServerTimeString>
    {
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/server-time-string";
            return builder;
        }
    }
}
