// Stand-in for the back end's inventory routes: raw materials, batches (receiving / physical),
// adjustments, woodshop usage, daily transactions and on-hand.
// On-hand = Σ signed transaction quantities. Types: 2 receipt +, 3 physical (stored as count − current),
// 4/5 adjustment as sent, 6 usage −, 7 return +.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A raw material (typeId 2 wood, 3 cardboard, 4 fold); onHand is the seed's opening balance.</summary>
    public class Material
    {
        public int id;
        public int typeId;
        public string description;
        public string extendedDescription;
        public float length;
        public float width;
        public decimal cost;
        public decimal onHand;
    }

    /// <summary>An inventory transaction (transactionQty signed: + adds to on-hand).</summary>
    public class InvTransaction
    {
        public int id;
        public int inventoryId;
        public DateTime dateEntered;
        public int transactionTypeId;
        public decimal transactionQty;
        public string memo;
        public decimal cost;
        public int? aCardHeaderId;
        public int? timestudyId;
        public int? workCenterId;
        public int? containerId;
        public int containerQty;
        public bool isPartial;
        public double length;
        public double width;
    }

    /// <summary>A receiving (2) or physical-count (3) batch.</summary>
    public class Batch
    {
        public int id;
        public DateTime batchDate;
        public int transactionTypeId;
        public string user;
        public bool isProcessed;
        public bool isBatchOpen = true;
        public string compareUser;
        public string memo;
    }

    /// <summary>A line of a batch.</summary>
    public class BatchDetail
    {
        public int id;
        public int batchId;
        public DateTime dateEntered;
        public int inventoryId;
        public float qty;
        public string memo;
        public decimal cost;
        public float lengthft;
        public float lengthin;
        public float widthft;
        public float widthin;
    }

    public partial class Db
    {
        public List<Material> Materials = new List<Material>();
        public List<InvTransaction> InventoryTransactions = new List<InvTransaction>();
        public List<Batch> Batches = new List<Batch>();
        public List<BatchDetail> BatchDetails = new List<BatchDetail>();

        public Material MaterialById(int id) => Materials.FirstOrDefault(m => m.id == id);

        /// <summary>Opening balances become physical transactions a week ago.</summary>
        void AfterLoadInventory()
        {
            foreach (var m in Materials.Where(m => m.onHand != 0))
            {
                AddTransaction(new InvTransaction { inventoryId = m.id, dateEntered = Clock.Today.AddDays(-7).AddHours(6), transactionTypeId = 3, transactionQty = m.onHand, memo = "Opening balance", cost = m.cost });
            }
        }

        public InvTransaction AddTransaction(InvTransaction t)
        {
            t.id = Api.NextId(InventoryTransactions, x => x.id);
            InventoryTransactions.Add(t);
            return t;
        }

        public decimal OnHand(int inventoryId) => InventoryTransactions.Where(t => t.inventoryId == inventoryId).Sum(t => t.transactionQty);

        /// <summary>Each transaction of an item with the balance after it, oldest first.</summary>
        public List<(InvTransaction T, decimal EndOH)> Running(int inventoryId)
        {
            decimal balance = 0;
            return InventoryTransactions.Where(t => t.inventoryId == inventoryId).OrderBy(t => t.dateEntered).ThenBy(t => t.id)
                .Select(t => (t, balance += t.transactionQty)).ToList();
        }

        /// <summary>Daily rows: transactionQty = balance before − balance after (positive = consumption), endOH = after.</summary>
        public object TransactionsJson(IEnumerable<int> items, DateTime from, DateTime to)
        {
            return new
            {
                Details = items.SelectMany(Running).Where(x => x.T.dateEntered.Date >= from.Date && x.T.dateEntered.Date <= to.Date)
                    .OrderByDescending(x => x.T.dateEntered).ThenByDescending(x => x.T.id)
                    .Select(x => new
                    {
                        x.T.id, x.T.inventoryId, description = MaterialById(x.T.inventoryId)?.description, x.T.dateEntered, x.T.transactionTypeId,
                        transactionQty = -x.T.transactionQty, endOH = x.EndOH, x.T.memo, x.T.timestudyId, x.T.aCardHeaderId, x.T.workCenterId, x.T.containerId,
                    }).ToList(),
            };
        }

        public object BatchJson(Batch b)
        {
            return new
            {
                b.id, b.batchDate, b.transactionTypeId, b.user, b.isProcessed, b.isBatchOpen, b.compareUser, b.memo,
                details = BatchDetails.Where(d => d.batchId == b.id).OrderBy(d => d.id).Select(d => new
                {
                    d.id, d.batchId, d.dateEntered, d.inventoryId, description = MaterialById(d.inventoryId)?.description, d.qty, d.memo, d.cost,
                    d.lengthft, d.lengthin, d.widthft, d.widthin,
                }).ToList(),
            };
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class InventoryApi
    {
        public class ItemReq { public int inventoryId; }
        public class ExpectedReq { public int ContainerId; public int Quantity; }
        public class CreateBatchReq { public DateTime batchDate; public int inventoryTransactionType; public string user; public bool isBatchOpen = true; public string compareUser; }
        public class BatchesReq { public bool includeProcessed; }
        public class BatchReq { public int batchId; public DateTime batchDate; public bool IsBatchOpen; public string CompareUser; }
        public class DetailReq : BatchDetail { }
        public class AdjustReq { public int Inventory_Id; public DateTime DateEntered; public string Memo; public decimal TransactionQty; public int TransactionTypeId; public int? ACardHeaderId; }
        public class RangeReq { public int InventoryId; public DateTime StartDate; public DateTime EndDate; }
        public class UsageMaterial { public int InventoryId; public bool IsPartial; public int TransactionTypeId; public double Length; public double Width; public int Quantity; }
        public class UsageReq { public int ContainerId; public int ContainerQty; public int TimeStudyId; public int ACardHeaderId; public int WorkCenterId; public List<UsageMaterial> Materials = new List<UsageMaterial>(); }
        public class ByAcardReq { public int ACardHeaderId; public int WorkCenterId; }
        public class RemoveReq { public int TransactionId; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On("GET", "api/billing/wood", () => RawMaterials(2));
            app.On("GET", "api/billing/cardboard", () => RawMaterials(3));

            app.On<ItemReq>("POST", "api/inventory", r =>
            {
                var m = Db.MaterialById(r.inventoryId);
                if (m != null)
                {
                    return new { inventory = new { m.id, m.description, m.extendedDescription, m.length, m.width, m.typeId, m.cost } };
                }
                var c = Db.ContainerById(r.inventoryId);
                return c == null ? Api.NotFound("Inventory item not found")
                    : new { inventory = new { c.id, c.description, extendedDescription = c.partNo, length = c.length, width = c.width, c.typeId, cost = 0m } };
            });

            app.On<ExpectedReq>("POST", "api/inventory/get-expected-usage", r =>
            {
                var c = Db.ContainerById(r.ContainerId) ?? throw new ApiError($"Container {r.ContainerId} not found");
                return c.bom.Select(b => new { inventoryId = b.rawMaterialId, typeId = b.bomTypeId, quantity = b.quantity * r.Quantity }).ToList();
            });

            app.On<CreateBatchReq>("POST", "api/inventory/createbatch", r =>
            {
                if (r.inventoryTransactionType != 2 && r.inventoryTransactionType != 3)
                {
                    throw new ApiError("Batch type must be 2 (delivery) or 3 (physical)");
                }
                var b = new Batch
                {
                    id = Api.NextId(Db.Batches, x => x.id), batchDate = r.batchDate == default ? Clock.Now : r.batchDate,
                    transactionTypeId = r.inventoryTransactionType, user = r.user, isBatchOpen = r.isBatchOpen, compareUser = r.compareUser,
                };
                Db.Batches.Add(b);
                return new { batchId = b.id, error = (string)null, status = 0, errors = Array.Empty<string>(), transactionKey = (string)null };
            });

            app.On<BatchesReq>("POST", "api/Inventory/getbatches", r => new
            {
                batches = new
                {
                    batches = Db.Batches.Where(b => r.includeProcessed || !b.isProcessed).OrderByDescending(b => b.batchDate).Select(Db.BatchJson).ToList(),
                    error = (string)null, status = 0, errors = Array.Empty<string>(), transactionKey = (string)null,
                },
            });

            app.On("GET", "api/inventory/getopenbatches", () => Db.Batches.Where(b => !b.isProcessed).OrderByDescending(b => b.batchDate).Select(Db.BatchJson).ToList());

            app.On<BatchReq>("POST", "api/Inventory/getbatch", r =>
            {
                var b = Db.Batches.FirstOrDefault(x => x.id == r.batchId);
                return b == null ? Api.NotFound($"Batch {r.batchId} not found")
                    : new { batch = Db.BatchJson(b), error = (string)null, status = 0, errors = Array.Empty<string>(), transactionKey = (string)null };
            });

            app.On<DetailReq>("POST", "api/inventory/AddBatchDetailRecord", r =>
            {
                OpenBatch(r.batchId);
                Item(r.inventoryId);
                r.id = Api.NextId(Db.BatchDetails, x => x.id);
                r.dateEntered = r.dateEntered == default ? Clock.Now : r.dateEntered;
                r.cost = r.cost == 0 ? Db.MaterialById(r.inventoryId).cost : r.cost;
                var d = new BatchDetail();
                Copy(r, d);
                d.id = r.id;
                d.batchId = r.batchId;
                d.dateEntered = r.dateEntered;
                Db.BatchDetails.Add(d);
                return Api.Status();
            });

            app.On<DetailReq>("POST", "api/inventory/UpdateBatchDetailRecord", r =>
            {
                var d = Db.BatchDetails.FirstOrDefault(x => x.id == r.id) ?? throw new ApiError($"Batch line {r.id} not found");
                OpenBatch(d.batchId);
                Item(r.inventoryId);
                Copy(r, d);
                return Api.Status();
            });

            app.On<DetailReq>("POST", "api/inventory/DeleteBatchDetail", r =>
            {
                var d = Db.BatchDetails.FirstOrDefault(x => x.id == r.id) ?? throw new ApiError($"Batch line {r.id} not found");
                OpenBatch(d.batchId);
                Db.BatchDetails.Remove(d);
                return Api.Status();
            });

            // Delivery adds the qty; Physical sets on-hand to the count. Quantities are posted as sent (the app rescales).
            app.On<BatchReq>("POST", "api/inventory/processbatch", r =>
            {
                var b = OpenBatch(r.batchId);
                var date = r.batchDate == default ? b.batchDate : r.batchDate;
                foreach (var d in Db.BatchDetails.Where(x => x.batchId == b.id).OrderBy(x => x.id))
                {
                    decimal qty = (decimal)d.qty;
                    if (b.transactionTypeId == 3)
                    {
                        qty -= Db.OnHand(d.inventoryId);
                    }
                    Db.AddTransaction(new InvTransaction { inventoryId = d.inventoryId, dateEntered = date, transactionTypeId = b.transactionTypeId, transactionQty = qty, memo = d.memo ?? $"Batch {b.id}", cost = d.cost });
                }
                b.isProcessed = true;
                b.isBatchOpen = false;
                return Api.Status();
            });

            app.On<BatchReq>("POST", "api/Inventory/DeleteBatch", r =>
            {
                var b = Db.Batches.FirstOrDefault(x => x.id == r.batchId) ?? throw new ApiError($"Batch {r.batchId} not found");
                Db.BatchDetails.RemoveAll(d => d.batchId == b.id);
                Db.Batches.Remove(b);
                return Api.Status();
            });

            app.On<BatchReq>("POST", "api/timestudy/updatebatch", r =>
            {
                var b = Db.Batches.FirstOrDefault(x => x.id == r.batchId) ?? throw new ApiError($"Batch {r.batchId} not found");
                b.isBatchOpen = r.IsBatchOpen;
                b.compareUser = r.CompareUser;
                return Api.Status();
            });

            app.On("GET", "api/Inventory/wood-on-hand", () => Db.Materials.OrderBy(m => m.id).Select(m => new { m.id, m.description, endOH = Db.OnHand(m.id) }).ToList());

            app.On<AdjustReq>("POST", "api/billing/inventoryadjustment", r =>
            {
                var m = Item(r.Inventory_Id);
                if (r.TransactionTypeId != 4 && r.TransactionTypeId != 5)
                {
                    throw new ApiError("Adjustment type must be 4 or 5");
                }
                Db.AddTransaction(new InvTransaction
                {
                    inventoryId = m.id, dateEntered = r.DateEntered == default ? Clock.Now : r.DateEntered, transactionTypeId = r.TransactionTypeId,
                    transactionQty = r.TransactionQty, memo = r.Memo, cost = m.cost, aCardHeaderId = r.ACardHeaderId,
                });
                return new { };
            });

            app.On<RangeReq>("POST", "api/Inventory/transactions", r =>
            {
                Item(r.InventoryId);
                return Db.TransactionsJson(new[] { r.InventoryId }, r.StartDate, r.EndDate == default ? r.StartDate : r.EndDate);
            });

            app.On<RangeReq>("POST", "api/Inventory/transactions-by-date", r =>
                Db.TransactionsJson(Db.Materials.Select(m => m.id), r.StartDate, r.EndDate == default ? r.StartDate : r.EndDate));

            // Woodshop take (6, −) and return (7, +), linked to container, study, A-card and work center.
            app.On<UsageReq>("POST", "api/Inventory/addusage", r =>
            {
                foreach (var u in r.Materials ?? new List<UsageMaterial>())
                {
                    var m = Item(u.InventoryId);
                    if (u.TransactionTypeId != 6 && u.TransactionTypeId != 7)
                    {
                        throw new ApiError("Usage type must be 6 (used) or 7 (returned)");
                    }
                    if (u.Quantity <= 0)
                    {
                        throw new ApiError("Quantity must be more than 0");
                    }
                    Db.AddTransaction(new InvTransaction
                    {
                        inventoryId = m.id, dateEntered = Clock.Now, transactionTypeId = u.TransactionTypeId,
                        transactionQty = u.TransactionTypeId == 6 ? -u.Quantity : u.Quantity, cost = m.cost,
                        aCardHeaderId = r.ACardHeaderId, timestudyId = r.TimeStudyId, workCenterId = r.WorkCenterId, containerId = r.ContainerId,
                        containerQty = r.ContainerQty, isPartial = u.IsPartial, length = u.Length, width = u.Width,
                        memo = u.TransactionTypeId == 6 ? "Used" : "Returned",
                    });
                }
                return Api.Status();
            });

            app.On<ByAcardReq>("POST", "api/Inventory/detail-by-acard", r => new
            {
                Transactions = Db.InventoryTransactions.Where(t => t.aCardHeaderId == r.ACardHeaderId && (t.transactionTypeId == 6 || t.transactionTypeId == 7)
                        && (r.WorkCenterId == 0 || t.workCenterId == r.WorkCenterId))
                    .OrderBy(t => t.dateEntered).ThenBy(t => t.id).Select(t => new
                    {
                        Id = t.id, InventoryId = t.inventoryId, InventoryDescription = Db.MaterialById(t.inventoryId)?.description,
                        TransactionType = t.transactionTypeId == 6 ? "Used" : "Returned", TransactionQty = Math.Abs(t.transactionQty),
                        WholePartial = t.isPartial ? "Partial" : "Whole", PostUsageLength = t.length, PostUsageWidth = t.width,
                        TimeStudyId = t.timestudyId, ContainerId = t.containerId, DateEntered = t.dateEntered,
                    }).ToList(),
            });

            app.On<RemoveReq>("POST", "api/Inventory/removeusage", r =>
            {
                var t = Db.InventoryTransactions.FirstOrDefault(x => x.id == r.TransactionId && (x.transactionTypeId == 6 || x.transactionTypeId == 7))
                    ?? throw new ApiError($"Usage transaction {r.TransactionId} not found");
                Db.InventoryTransactions.Remove(t);
                return true;
            });
        }

        static object RawMaterials(int typeId) => new
        {
            Containers = Db.Materials.Where(m => m.typeId == typeId).OrderBy(m => m.description)
                .Select(m => new { m.id, m.typeId, m.description, m.extendedDescription, m.length, m.width, m.cost, onHand = Db.OnHand(m.id) }).ToList(),
        };

        static Material Item(int id) => Db.MaterialById(id) ?? throw new ApiError($"Inventory item {id} not found");

        static Batch OpenBatch(int id)
        {
            var b = Db.Batches.FirstOrDefault(x => x.id == id) ?? throw new ApiError($"Batch {id} not found");
            return b.isProcessed ? throw new ApiError($"Batch {id} is already processed") : b;
        }

        static void Copy(BatchDetail from, BatchDetail to)
        {
            to.inventoryId = from.inventoryId;
            to.qty = from.qty;
            to.memo = from.memo;
            to.cost = from.cost;
            to.lengthft = from.lengthft;
            to.lengthin = from.lengthin;
            to.widthft = from.widthft;
            to.widthin = from.widthin;
        }
    }
}
