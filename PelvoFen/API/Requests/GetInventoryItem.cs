/*
 * Fetches one inventory item with POST to /api/inventory, reading an InventoryItem.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetInventoryItem : ApiRequest<InventoryItem>
    {
        /// <summary>
        /// Defaults to 0 until the caller sets the id to look up.
        /// </summary>
        public int inventoryId { get; set; } = 0;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/inventory";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
