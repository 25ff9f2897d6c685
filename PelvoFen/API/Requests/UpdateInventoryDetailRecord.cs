/*
 * Holds one batch detail record and posts it to the server's batch detail update endpoint, with a
 * StatusResponse as the reply type. The ApiRequest base does the dispatch. This class only fixes
 * the path and the POST verb.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class UpdateInventoryDetailRecord : ApiRequest<StatusResponse>
    {
        public int id { get; set; }
        public int batchId { get; set; }

        public int inventoryId { get; set; }
        public float qty { get; set; }
        public float lengthft { get; set; }

        public float lengthin { get; set; }

        public float widthft { get; set; }

        public float widthin { get; set; }

        public string memo { get; set; }
        public decimal cost { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            // Setting Path replaces whatever path the base builder carried. Anything else the base
            // builder set is kept.
            builder.Path = "api/inventory/UpdateBatchDetailRecord";
            return builder;
        }
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
