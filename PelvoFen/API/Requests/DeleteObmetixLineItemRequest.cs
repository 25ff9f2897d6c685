/*
 * Deletes an order item by posting its OrderItemId to /api/Obmetix/order-item/delete, using POST
 * rather than DELETE and reading a success as a string.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    public class DeleteObmetixLineItemRequest : ApiRequest<string>
    {
        public int OrderItemId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "/api/Obmetix/order-item/delete";

            return ub;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
