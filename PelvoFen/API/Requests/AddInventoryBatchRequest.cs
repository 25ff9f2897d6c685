/*
 * Opens an inventory batch by posting its date, transaction type, user fields and open flag as
 * JSON to api/inventory/createbatch, and reads the reply as BatchCreateReturn.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Models;
    using System;
    using System.Net.Http;

    public class AddInventoryBatchRequest : ApiRequest<BatchCreateReturn>
    {
        public DateTime batchDate { get; set; }
        public int inventoryTransactionType { get; set; }
        public string user { get; set; }
        public bool isBatchOpen { get; set; }
        public string compareUser { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/inventory/createbatch";

            return ub;
        }

        /// <summary>
        /// Spelled out as POST, which is also the inherited default; Dispatch attaches the JSON
        /// body only for POST or PUT.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
