using System;
using System.Collections.Generic;
using PelvoFen.Api.Requests;

namespace PelvoFen.Models
{
    /// <summary>
    /// A supplier order with its line items, as the order update sends it.
    /// </summary>
    public class ObmetixOrder
    {
        public int OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string ReferenceNo { get; set; }
        public string PurchaseOrderNo { get; set; }
        public List<UpdateObmetixOrderRequest.LineItem> LineItems { get; set; } = new List<UpdateObmetixOrderRequest.LineItem>();
    }
}
