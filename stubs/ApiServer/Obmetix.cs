// Stand-in for the back end's Obmetix order and part routes (dormant in the app).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>An order with its line items.</summary>
    public class ObmetixOrder
    {
        public int OrderId;
        public DateTime OrderDate;
        public string ReferenceNo;
        public string PurchaseOrderNo;
        public List<ObmetixLine> LineItems = new List<ObmetixLine>();
    }

    /// <summary>An order line.</summary>
    public class ObmetixLine
    {
        public int Id;
        public int OrderId;
        public string PartNo;
        public int QtyNeeded;
    }

    /// <summary>A part (seeded).</summary>
    public class ObmetixPart
    {
        public string PartNo;
        public string Description;
        public int QtyOnHand;
    }

    public partial class Db
    {
        public List<ObmetixOrder> ObmetixOrders = new List<ObmetixOrder>();
        public List<ObmetixPart> ObmetixParts = new List<ObmetixPart>();
    }

    /// <summary>The routes of this file.</summary>
    public static class ObmetixApi
    {
        public class DeleteReq { public int OrderItemId; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On("GET", "api/Obmetix/orders", () => Db.ObmetixOrders);
            app.On("GET", "api/Obmetix/all", () => Db.ObmetixParts);

            // Upsert: OrderId 0 creates the order; a line with Id 0 is added.
            app.On<ObmetixOrder>("POST", "api/Obmetix/order", r =>
            {
                var o = Db.ObmetixOrders.FirstOrDefault(x => r.OrderId != 0 && x.OrderId == r.OrderId);
                if (o == null)
                {
                    o = new ObmetixOrder { OrderId = Api.NextId(Db.ObmetixOrders, x => x.OrderId) };
                    Db.ObmetixOrders.Add(o);
                }
                o.OrderDate = r.OrderDate == default ? Clock.Now : r.OrderDate;
                o.ReferenceNo = r.ReferenceNo;
                o.PurchaseOrderNo = r.PurchaseOrderNo;
                foreach (var l in r.LineItems ?? new List<ObmetixLine>())
                {
                    var stored = o.LineItems.FirstOrDefault(x => l.Id != 0 && x.Id == l.Id);
                    if (stored == null)
                    {
                        stored = new ObmetixLine { Id = Api.NextId(Db.ObmetixOrders.SelectMany(x => x.LineItems), x => x.Id) };
                        o.LineItems.Add(stored);
                    }
                    stored.OrderId = o.OrderId;
                    stored.PartNo = l.PartNo;
                    stored.QtyNeeded = l.QtyNeeded;
                }
                return o;
            });

            app.On<DeleteReq>("POST", "api/Obmetix/order-item/delete", r =>
            {
                var o = Db.ObmetixOrders.FirstOrDefault(x => x.LineItems.Any(l => l.Id == r.OrderItemId)) ?? throw new ApiError($"Order item {r.OrderItemId} not found");
                o.LineItems.RemoveAll(l => l.Id == r.OrderItemId);
                return "Success";
            });
        }
    }
}
