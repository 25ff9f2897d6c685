/*
 * Fetches one inventory batch with POST to /api/Inventory/getbatch, reading a BatchSingle.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetBatchRequest:ApiRequest<BatchSingle>
    {
        /// <summary>
        /// Starts at 0, so a request left unset asks for batch 0.
        /// </summary>
        public int batchId { get; set; } = 0;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Inventory/getbatch";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
