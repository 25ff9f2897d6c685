/*
 * Fetches containers with POST to /api/billing/containers and reads them as a List<Container>;
 * GetContainersRequest uses the same path with GET and a Containers reply.
 */
using System;
using System.Collections.Generic;
using PelvoFen.Models;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetContainersByPartNumber : ApiRequest<List<Container>>
    {
        /// <summary>
        /// id defaults to 0; partNumber has no default and stays null until set.
        /// </summary>
        public int id { get; set; } = 0;
        public string partNumber { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "/api/billing/containers";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
