/*
 * Removes one inventory usage transaction with POST to /api/Inventory/removeusage; the reply is
 * read as a plain bool.
 */
using System;
using PelvoFen.Models;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class RemoveInventoryTransactionsByACardRequest : ApiRequest<bool>
    {
        /// <summary>
        /// Defaults to 0 until the caller sets it.
        /// </summary>
        public int TransactionId { get; set; } = 0;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "/api/Inventory/removeusage";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
