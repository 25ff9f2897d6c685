/*
 * Fetches the supervisor list with GET from api/supervisor, reading a GetSupervisorListResponse;
 * GetSupervisorRequest adds an id segment to the same path.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetSupervisorListRequest : ApiRequest<GetSupervisorListResponse>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/supervisor";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
