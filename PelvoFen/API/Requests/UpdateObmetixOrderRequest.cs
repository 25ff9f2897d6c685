/*
 * Carries an order header and its LineItems for the order endpoint, with ObmetixOrder as the typed
 * reply. Beyond the path and verb overrides there is no logic here. Callers fill the properties,
 * and the ApiRequest base dispatches them.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using VelveRiaApiHelper.Models.Request;
using VelveRiaApiHelper.Models.Response;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Posts a supplier order with its line items; the server replies with the resulting
    /// ObmetixOrder.
    /// </summary>
    public class UpdateObmetixOrderRequest: ApiRequest<ObmetixOrder>
    {
        public int OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string ReferenceNo { get; set; }
        public string PurchaseOrderNo { get; set; }
        /// <summary>
        /// No initializer, so the list stays null until a caller assigns one.
        /// </summary>
        public List<LineItem> LineItems { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            // This path begins with a slash, unlike the other requests in these files.
            builder.Path = "/api/Obmetix/order";
            return builder;
        }
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
        /// <summary>
        /// Nested type, referenced from outside as UpdateObmetixOrderRequest.LineItem. Each item
        /// carries its own OrderId alongside the parent's OrderId.
        /// </summary>
        public class LineItem
        {
            public int Id { get; set; }
            public int OrderId { get; set; }
            public string PartNo { get; set; }
            public int QtyNeeded { get; set; }
        }
    }
}
