/*
 * Wraps the order and part API calls for the Obmetix screens. Each method builds a request object,
 * sends it through ApiClient.Dispatch and unpacks the response content. On an exception it shows
 * the full exception text in an alert on the current main page. It then returns null, or simply
 * returns when there is no result, so callers must check for null rather than catch.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class ObmetixHelper
    {
        public async Task<ObservableCollection<ObmetixOrder>> GetOrders()
        {
            var request = new GetObmetixOrdersRequest();

            try
            {
                var response = await ApiClient.Dispatch<List<ObmetixOrder>>(request);

                // Newest orders come first: an order dated the 5th is placed ahead of one dated
                // the 3rd.
                return new ObservableCollection<ObmetixOrder>(response.Content.OrderByDescending(x => x.OrderDate));
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetObmetixOrders", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<ObmetixPart>> GetAllParts()
        {
            var request = new GetObmetixPartsRequest();

            try
            {
                var response = await ApiClient.Dispatch<List<ObmetixPart>>(request);

                // Parts are returned in whatever order the server sent them, with no sorting.
                return response.Content;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetAllParts", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<ObmetixOrder> UpdateOrder (ObmetixOrder order)
        {
            // Copies only Id, OrderId, PartNo and QtyNeeded from each model line item into the
            // request's own line item type; no other line item field is sent.
            var lineItems = new List<UpdateObmetixOrderRequest.LineItem>();
            foreach (var item in order.LineItems)
            {
                lineItems.Add(new UpdateObmetixOrderRequest.LineItem()
                {
                    Id = item.Id,
                    OrderId = item.OrderId,
                    PartNo = item.PartNo,
                    QtyNeeded = item.QtyNeeded
                });
            }
            
            var request = new UpdateObmetixOrderRequest()
            {
               OrderId = order.OrderId,
               OrderDate = order.OrderDate,
               PurchaseOrderNo = order.PurchaseOrderNo,
               ReferenceNo = order.ReferenceNo,
               LineItems = lineItems
            };

            try
            {
                var response = await ApiClient.Dispatch<ObmetixOrder>(request);

                // Returns the order as the server sent it back, not the order that was passed in.
                return response.Content;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error - UpdateOrder", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task DeleteOrderLineItem(int orderItemId)
        {
            var request = new DeleteObmetixLineItemRequest()
            {
                OrderItemId = orderItemId
            };
            try
            {
                // The response is not read; success is known only because no exception was thrown.
                var response = await ApiClient.Dispatch<string>(request);
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error - DeleteORderLineItem", e.ToString(), "Ok");
                // After the alert the caller gets no error signal, so a failed delete cannot be
                // told apart from a successful one.
                return;
            }
        }
    }
}
