/*
 * Asks the server to process an inventory batch with POST to api/inventory/processbatch, carrying
 * batchId and batchDate, and reads a StatusResponse.
 */
using PelvoFen.Api.Responses;
using System;

namespace PelvoFen.Api.Requests
{
    public class ProcessInventoryBatch:ApiRequest<StatusResponse>
    {
        public int batchId { get; set; }
        public DateTime batchDate { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/inventory/processbatch";

            return builder;
        }

        /// <summary>
        /// Fully qualified because System.Net.Http is not imported in this file.
        /// </summary>
        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
