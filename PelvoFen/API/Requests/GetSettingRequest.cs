/*
 * Asks for a setting by Name with POST to api/account/setting, reading a GetSettingResponse.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetSettingRequest : ApiRequest<GetSettingResponse>
    {
        public string Name { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            // Replaces the host from the base builder with a fixed one, so this call goes there
            // whatever host the base builder gives.
            builder.Host = "timestudyapi.example";

            builder.Path = "api/account/setting";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
