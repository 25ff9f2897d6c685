/*
 * Fetches inventory transaction detail for an Acard header with POST to
 * /api/Inventory/detail-by-acard, reading a TransactionResponse.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetInventoryTransactionsByACardIdRequest : ApiRequest<TransactionResponse>
    {
        /// <summary>
        /// Both ids default to 0 until set.
        /// </summary>
        public int ACardHeaderId { get; set; } = 0;
        public int WorkCenterId { get; set; } = 0;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Inventory/detail-by-acard";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
