/*
 * Fetches one supervisor with GET, reading a GetSupervisorResponse.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetSupervisorRequest :ApiRequest<GetSupervisorResponse>
    {
        public int Id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            // Id goes into the path itself: Id 7 gives api/supervisor/7, and an unset Id gives
            // api/supervisor/0.
            builder.Path = $"api/supervisor/{Id}";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
