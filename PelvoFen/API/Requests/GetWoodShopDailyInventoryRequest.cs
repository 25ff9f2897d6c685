/*
 * Describes a POST to the inventory transactions-by-date path, carrying StartDate and EndDate and
 * expecting one InventoryTransactions result. The override replaces only the path of the base
 * builder and fixes the verb.
 */
using System;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetWoodShopDailyInventoryRequest : ApiRequest<InventoryTransactions>
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "/api/Inventory/transactions-by-date";
            return builder;
        }
        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
