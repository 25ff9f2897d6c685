// Stand-in for the back end's drops, UDO (drop-ship order) and sub-line routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A drop (seeded, read-only).</summary>
    public class Drop
    {
        public int Id;
        public string IntlPart;
        public string Description;
        public int Quantity;
        public int AcardHeaderId;
    }

    /// <summary>A drop-ship order tied to an A-card header.</summary>
    public class Udo
    {
        public int Id;
        public int AcardHeaderId;
        public int Quantity;
        public int RemainingQuantity;
        public List<UdoShipment> Shipments = new List<UdoShipment>();
    }

    /// <summary>One shipment recorded against a UDO.</summary>
    public class UdoShipment
    {
        public int Quantity;
        public string UPSNumber;
        public DateTime Date;
    }

    public partial class Db
    {
        public List<Drop> Drops = new List<Drop>();
        public List<Udo> Udos = new List<Udo>();
    }

    /// <summary>The routes of this file.</summary>
    public static class DropsApi
    {
        public class UdoAddReq { public int UDOId; public int Quantity; public string UPSNumber; }
        public class IdReq { public int Id; }
        public class UdoLineReq { public int LineID; public string ShippingTrackingNumber; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On("GET", "api/billing/drops", () => new { Drops = Db.Drops });

            app.On("GET", "api/billing/udos", () => new
            {
                UDOs = Db.Udos.Where(u => u.RemainingQuantity > 0).Select(u =>
                {
                    var h = Db.HeaderById(u.AcardHeaderId);
                    return new { u.Id, u.AcardHeaderId, Acard_Num_Ref = h?.ACARD_NUM_REF, Intl_Part = h?.Intl_Part, PO_Num = h?.PO_Num, u.Quantity, u.RemainingQuantity };
                }).ToList(),
            });

            app.On<UdoAddReq>("GET,POST", "api/billing/udos/add", r =>
            {
                var u = Db.Udos.FirstOrDefault(x => x.Id == r.UDOId) ?? throw new ApiError($"UDO {r.UDOId} not found");
                if (r.Quantity <= 0)
                {
                    throw new ApiError("Quantity must be more than 0");
                }
                if (r.Quantity > u.RemainingQuantity)
                {
                    throw new ApiError($"Quantity {r.Quantity} is more than the {u.RemainingQuantity} remaining");
                }
                u.Shipments.Add(new UdoShipment { Quantity = r.Quantity, UPSNumber = r.UPSNumber, Date = Clock.Now });
                u.RemainingQuantity -= r.Quantity;
                return new { QuantityRemaining = u.RemainingQuantity };
            });

            app.On<IdReq>("GET", "api/SpecialAcard/subline", r =>
            {
                var l = Db.LineById(r.Id);
                return l == null ? Api.NotFound($"A-card line {r.Id} not found") : new
                {
                    l.LineId, l.AcardHeaderId, l.Acard_Num_Ref, l.Intl_Part, l.PO_Num, Qty_Shipped = (double)l.Qty_Shipped, l.ScrapQty, l.ProcessedDate,
                    l.ShippingTrackingNumber, status = 0, errors = Array.Empty<string>(), transactionKey = (string)null,
                };
            });

            app.On<UdoLineReq>("PUT", "api/SpecialAcard/udo", r =>
            {
                var l = Db.LineById(r.LineID) ?? throw new ApiError($"A-card line {r.LineID} not found");
                l.ShippingTrackingNumber = r.ShippingTrackingNumber;
                l.ProcessedDate = Clock.Now;
                return new { };
            });
        }
    }
}
