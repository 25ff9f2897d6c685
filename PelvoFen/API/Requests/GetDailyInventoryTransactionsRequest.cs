/*
 * Defines a POST to /api/Inventory/transactions that carries InventoryId and a StartDate to
 * EndDate range, typed on InventoryTransactions.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetDailyInventoryTransactionsRequest : ApiRequest<InventoryTransactions>
    {
        public int InventoryId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            // Unlike most requests here, this path starts with a slash.
            builder.Path = $"/api/Inventory/transactions";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
