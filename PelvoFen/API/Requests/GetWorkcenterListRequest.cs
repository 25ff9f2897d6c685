/*
 * Fetches the work center list with GET from api/Workcenter, reading a GetWorkcenterListResponse;
 * only the base builder's path is replaced.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetWorkcenterListRequest : ApiRequest<GetWorkcenterListResponse>
    {
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/Workcenter";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
