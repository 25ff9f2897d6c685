/*
 * Fetches inventory batches with POST to /api/Inventory/getbatches, reading a BatchesAll.
 */
using System;
using System.Net.Http;
using PelvoFen.Models;

namespace PelvoFen.Api.Requests
{
    public class GetBatchesRequest : ApiRequest<BatchesAll>
    {
        /// <summary>
        /// Defaults to false unless the caller sets it before the request is sent.
        /// </summary>
        public bool includeProcessed { get; set; } = false;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Inventory/getbatches";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
