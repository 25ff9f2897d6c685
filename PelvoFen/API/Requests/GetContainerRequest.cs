/*
 * Fetches one container with POST to api/billing/container, reading a Container.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetContainerRequest : ApiRequest<Container>
    {
        public int Id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/billing/container";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }



        /// <summary>
        /// Defaults to an empty string, so it is never null unless a caller sets it to null.
        /// </summary>
        public string PartNumber { get; set; } = "";
    }
}
