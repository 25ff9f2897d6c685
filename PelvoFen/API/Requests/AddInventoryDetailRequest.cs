/*
 * Adds one detail line to an inventory batch by posting the batch and inventory ids, entry date,
 * quantity, length and width split into foot and inch fields, and a memo to
 * api/inventory/AddBatchDetailRecord.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    public class AddInventoryDetailRequest : ApiRequest<StatusResponse>
    {
        public int batchId { get; set; }
        public int inventoryId { get; set; }
        public DateTime dateEntered { get; set; }
        public float qty { get; set; }
        public float lengthft { get; set; }
        public float lengthin { get; set; }
        public float widthft { get; set; }
        public float widthin { get; set; }
        public string memo { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/inventory/AddBatchDetailRecord";

            return ub;
        }

        /// <summary>
        /// Explicit POST; a verb other than POST or PUT would send the request with no body.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
