/*
 * Fetches containers by parent with POST to api/Billing/containersbyparent, reading them as a
 * List<Container>.
 */
using System;
using System.Collections.Generic;
using PelvoFen.Models;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetRecipesRequest : ApiRequest<List<Container>>
    {
        /// <summary>
        /// Defaults to 0 until the caller sets the parent id.
        /// </summary>
        public int id { get; set; } = 0;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/Billing/containersbyparent";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
