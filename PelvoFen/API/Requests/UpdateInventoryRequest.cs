/*
 * Posts one inventory adjustment transaction to the billing adjustment endpoint and expects a
 * NoContentResponse. The class sets only the path and the POST verb, and dispatch comes from the
 * ApiRequest base.
 */
using VelveRiaApiHelper.Models.Request;
using VelveRiaApiHelper.Models.Response;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class UpdateInventoryRequest : ApiRequest<NoContentResponse>
    {
        public int Inventory_Id { get; set; }
        public DateTime DateEntered { get; set; }
        public string Memo { get; set; }
        public decimal TransactionQty { get; set; }
        public int TransactionTypeId { get; set; }
        /// <summary>
        /// Nullable, so an adjustment can be built without this header id. The other numeric fields
        /// default to zero when unset.
        /// </summary>
        public int? ACardHeaderId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/billing/inventoryadjustment";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
