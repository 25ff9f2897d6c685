/*
 * Deletes one inventory batch detail by posting its id as JSON to api/inventory/DeleteBatchDetail,
 * using POST rather than the HTTP DELETE verb.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    public class DeleteInventoryTransaction : ApiRequest<StatusResponse>
    {
        public int id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/inventory/DeleteBatchDetail";

            return ub;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
