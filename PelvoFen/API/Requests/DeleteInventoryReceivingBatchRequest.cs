/*
 * Deletes an inventory receiving batch by posting its batchId as JSON to
 * api/Inventory/DeleteBatch, using POST rather than the HTTP DELETE verb.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    public class DeleteInventoryReceivingBatchRequest : ApiRequest<StatusResponse>
    {
        public int batchId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/Inventory/DeleteBatch";

            return ub;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
