/*
 * Fetches the server's current time with GET from api/timestudy/server-time, reading a
 * GetServerTimeResponse; GetServerTimeStringRequest uses a sibling path for a string form.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetServerTimeRequest:ApiRequest<GetServerTimeResponse>
    {
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/server-time";
            return builder;
        }
    }
}
