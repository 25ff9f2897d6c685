// Stand-in for the back end's A-card, container/BOM and repack ("SpecialAcard") routes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>An A-card header (TypeId: see AcardTypes; repack cards have the "Repack" type).</summary>
    public class AcardHeader
    {
        public int Id;
        public int TypeId = 1;
        public string ACARD_NUM_REF;
        public string Intl_Part;
        public string PO_Num;
        public DateTime Acard_Date;
        public double Begin_Qty;
        public double PkgQty;
        public int? StatusId;
        public string StatusName;
        public string Supplier_Name;
        public DateTime? InvoiceDate;
        public string Line_Charge_CD;
        public List<AcardLine> Lines = new List<AcardLine>();
    }

    /// <summary>An A-card line.</summary>
    public class AcardLine
    {
        public int LineId;
        public int AcardHeaderId;
        public string Acard_Num_Ref;
        public string Intl_Part;
        public string PO_Num;
        public decimal Qty_Shipped;
        public decimal PO_Qty;
        public double ScrapQty;
        public DateTime? ProcessedDate;
        public string ShippingTrackingNumber;
    }

    /// <summary>An A-card type.</summary>
    public class AcardType
    {
        public int Id;
        public string Name;
    }

    /// <summary>A container (an inventory item with a bill of materials).</summary>
    public class Container
    {
        public int id;
        public int typeId = 1;
        public string partNo;
        public string description;
        public double length;
        public double width;
        public double height;
        public int squareInches;
        public int? parentId = 0;
        public int RecipeId;
        public List<Bom> bom = new List<Bom>();
        public List<Recipe> Recipes = new List<Recipe>();
    }

    /// <summary>A BOM line of a container.</summary>
    public class Bom
    {
        public int id;
        public int inventory_Id;
        public int rawMaterialId;
        public double inchesUsedLength;
        public double inchesUsedWidth;
        public int? bomTypeId;
        public decimal quantity;
    }

    /// <summary>A lumber recipe of a container.</summary>
    public class Recipe
    {
        public int Id;
        public int InventoryId;
        public string UniqueRecipe;
        public List<Bom> BOMDetails = new List<Bom>();
    }

    /// <summary>A repack claim: an employee working a set of A-card lines.</summary>
    public class EmployeeTime
    {
        public int Id;
        public string EmployeeName;
        public DateTime StartTime;
        public DateTime? EndTime;
        public List<int> AcardIds = new List<int>();
        public List<TimeRecord> TimeRecords = new List<TimeRecord>();
    }

    /// <summary>One timed stretch of an employee time on an A-card line (running while EndTime is null).</summary>
    public class TimeRecord
    {
        public int Id;
        public int AcardId;
        public DateTime StartTime;
        public DateTime? EndTime;
    }

    public partial class Db
    {
        public List<AcardHeader> AcardHeaders = new List<AcardHeader>();
        public List<AcardType> AcardTypes = new List<AcardType>();
        public List<Container> Containers = new List<Container>();
        public List<EmployeeTime> EmployeeTimes = new List<EmployeeTime>();

        public IEnumerable<AcardLine> Lines => AcardHeaders.SelectMany(h => h.Lines);

        public AcardHeader HeaderById(int id) => AcardHeaders.FirstOrDefault(h => h.Id == id);

        public AcardLine LineById(int id) => Lines.FirstOrDefault(l => l.LineId == id);

        public Container ContainerById(int id) => Containers.FirstOrDefault(c => c.id == id);

        /// <summary>Id of the repack A-card type.</summary>
        public int RepackTypeId => AcardTypes.FirstOrDefault(t => Api.Same(t.Name, "Repack"))?.Id ?? -1;

        void AfterLoadACards()
        {
            foreach (var h in AcardHeaders)
            {
                foreach (var l in h.Lines)
                {
                    l.AcardHeaderId = h.Id;
                    l.Acard_Num_Ref ??= h.ACARD_NUM_REF;
                    l.Intl_Part ??= h.Intl_Part;
                    l.PO_Num ??= h.PO_Num;
                    l.PO_Qty = l.PO_Qty == 0 ? l.Qty_Shipped : l.PO_Qty;
                }
            }
            foreach (var c in Containers)
            {
                int n = 1;
                foreach (var b in c.bom)
                {
                    b.inventory_Id = c.id;
                    b.id = b.id == 0 ? c.id * 100 + n : b.id;
                    n++;
                }
                c.squareInches = (int)(c.length * c.width);
            }
        }

        /// <summary>The line reply (AcardLine shape) with the claim of an open employee-time.</summary>
        public object LineJson(AcardLine l)
        {
            var claim = EmployeeTimes.FirstOrDefault(e => e.EndTime == null && e.AcardIds.Contains(l.LineId));
            return new
            {
                l.LineId, l.AcardHeaderId, l.Acard_Num_Ref, l.Intl_Part, l.PO_Num, l.Qty_Shipped, l.PO_Qty, l.ScrapQty, l.ProcessedDate,
                SelectedBy = claim?.EmployeeName, IsSelected = claim != null, EmployeeTimeId = claim?.Id ?? 0, AllowEdit = true,
                status = 0, errors = Array.Empty<string>(), transactionKey = (string)null,
            };
        }

        /// <summary>The employee-time reply, with its time records (each named by its line's A-card).</summary>
        public object EmployeeTimeJson(EmployeeTime e)
        {
            return new
            {
                EmployeeTime = e == null ? null : new { e.Id, e.EmployeeName, e.StartTime, e.EndTime, AcardIds = e.AcardIds, Acards = e.AcardIds.Select(LineById).Where(l => l != null).Select(LineJson).ToList() },
                TimeRecords = (e?.TimeRecords ?? new List<TimeRecord>()).OrderBy(r => r.StartTime).Select(r => new
                {
                    r.Id, EmployeeTimeId = e.Id, r.AcardId, LineById(r.AcardId)?.Acard_Num_Ref, r.StartTime, r.EndTime,
                }).ToList(),
            };
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class ACardsApi
    {
        public class BillingReq { public string Acard; public string PONum; public string IntlPart; }
        public class ArrayReq { public List<string> param = new List<string>(); }
        public class StringReq { public string param; }
        public class ContainerReq { public int Id; public string PartNumber; }
        public class ParentReq { public int id; }
        public class BomReq { public int BomTypeId; public int MaterialId; public double Length; public double Width; public double Quantity; }
        public class ContainerSaveReq { public int Id; public string Description; public int? ParentId; public string IntlPart; public decimal Length; public decimal Width; public decimal Height; public List<BomReq> Boms = new List<BomReq>(); }
        public class RecipeReq { public int InventoryId; public List<BomReq> Boms = new List<BomReq>(); }
        public class UserReq { public string username; public string EmployeeName; }
        public class TypeReq { public int TypeId; }
        public class EmployeeTimeReq { public int Id; public int EmployeeTimeId; public int AcardId; public string EmployeeName; }
        public class TimeReq { public int Id; public int EmployeeTimeId; public DateTime? EndTime; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            // Lines whose receiver, PO and part match every field given.
            app.On<BillingReq>("POST", "api/billing/AcardBilling", r =>
            {
                bool any = !string.IsNullOrWhiteSpace(r.Acard) || !string.IsNullOrWhiteSpace(r.PONum) || !string.IsNullOrWhiteSpace(r.IntlPart);
                var rows = Db.AcardHeaders.Where(h => any
                        && (string.IsNullOrWhiteSpace(r.Acard) || Api.Same(h.ACARD_NUM_REF, r.Acard))
                        && (string.IsNullOrWhiteSpace(r.PONum) || Api.Same(h.PO_Num, r.PONum))
                        && (string.IsNullOrWhiteSpace(r.IntlPart) || Api.Same(h.Intl_Part, r.IntlPart)))
                    .SelectMany(h => h.Lines.Select(l => new
                    {
                        AcardNumber = h.ACARD_NUM_REF, IntlPart = h.Intl_Part, ItemsBilled = h.Line_Charge_CD ?? "", LineID = l.LineId, AcardHeaderId = h.Id,
                        Qty = l.Qty_Shipped, Packages = (decimal)h.PkgQty, l.PO_Num, h.Acard_Date, h.InvoiceDate,
                        Media = Db.Media.Where(m => Db.StudyById(m.TimeStudyId)?.ACardHeaderId == h.Id).GroupBy(m => m.Url).Select(g => g.First())
                            .Select(m => new { m.PublicId, m.Url, m.FileExtension, m.FileName, m.Thumbnail, ShowThumbnail = true }).ToList(),
                    })).ToList();
                return Api.Result("Acards", rows);
            });

            app.On<ArrayReq>("POST", "api/billing/acardbillingfullarray", r => Validate(r.param ?? new List<string>()));
            app.On<StringReq>("POST", "api/billing/acardbillingfullstring", r => Validate((r.param ?? "").Split('\n').ToList()));

            app.On<BillingReq>("GET", "api/billing/acards", r => Api.Result("Acards", Db.AcardHeaders
                .Where(h => (string.IsNullOrWhiteSpace(r.Acard) || Api.Same(h.ACARD_NUM_REF, r.Acard)) && (string.IsNullOrWhiteSpace(r.IntlPart) || Api.Same(h.Intl_Part, r.IntlPart)))
                .SelectMany(h => h.Lines.Select(l => new { LineID = l.LineId, AcardNumber = h.ACARD_NUM_REF, IntlPart = h.Intl_Part })).ToList()));

            app.On("GET", "api/billing/containers", () => new { containers = Db.Containers.OrderBy(c => c.partNo).ToList() });

            app.On<ContainerReq>("POST", "api/billing/containers", r =>
            {
                string part = r.PartNumber;
                return Db.Containers.Where(c => (r.Id != 0 && c.id == r.Id) || (!string.IsNullOrWhiteSpace(part) && Api.Same(c.partNo, part))).ToList();
            });

            app.On<ContainerReq>("POST", "api/billing/container", r =>
            {
                string part = r.PartNumber;
                var c = r.Id != 0 ? Db.ContainerById(r.Id) : Db.Containers.FirstOrDefault(x => !string.IsNullOrWhiteSpace(part) && Api.Same(x.partNo, part));
                return c == null ? Api.NotFound("Container not found") : c;
            });

            app.On<ParentReq>("POST", "api/Billing/containersbyparent", r => Db.Containers.Where(c => r.id != 0 && c.parentId == r.id).ToList());

            app.On<ContainerSaveReq>("POST", "api/billing/add-container", r =>
            {
                var c = new Container { id = Api.NextId(Db.Containers, x => x.id), parentId = r.ParentId ?? 0 };
                c.partNo = !string.IsNullOrWhiteSpace(r.IntlPart) ? r.IntlPart.Trim() : NewPartNo(c);
                if (Db.Containers.Any(x => Api.Same(x.partNo, c.partNo)))
                {
                    throw new ApiError($"Part number {c.partNo} already exists");
                }
                Fill(c, r);
                Db.Containers.Add(c);
                return new { ContainerId = c.id, PartNo = c.partNo, Description = c.description, IntlPart = r.IntlPart };
            });

            app.On<ContainerSaveReq>("PUT", "api/billing/container/update", r =>
            {
                var c = Db.ContainerById(r.Id) ?? throw new ApiError($"Container {r.Id} not found");
                Fill(c, r);
                return new { ContainerId = c.id, PartNo = c.partNo, Description = c.description, IntlPart = r.IntlPart };
            });

            app.On<RecipeReq>("POST", "api/billing/add-recipe", r =>
            {
                var c = Db.ContainerById(r.InventoryId) ?? throw new ApiError($"Container {r.InventoryId} not found");
                var recipe = new Recipe { Id = Api.NextId(Db.Containers.SelectMany(x => x.Recipes), x => x.Id), InventoryId = c.id };
                recipe.BOMDetails = Boms(c.id, r.Boms);
                recipe.UniqueRecipe = string.Join("|", recipe.BOMDetails.Select(b => $"{b.bomTypeId}:{b.rawMaterialId}:{b.inchesUsedLength}x{b.inchesUsedWidth}x{b.quantity}"));
                c.Recipes.Add(recipe);
                return recipe;
            });

            app.On<UserReq>("GET", "api/SpecialAcard/acard-type", r => Db.AcardTypes);

            // Pending repack = lines of repack-type cards not yet processed.
            app.On<UserReq>("POST", "api/SpecialAcard/Repack", r => Api.Result("Acards", Pending(Db.RepackTypeId)));
            app.On<TypeReq>("GET", "api/SpecialAcard/Pending", r => Api.Result("Acards", Pending(r.TypeId)));

            // Repack claims (dormant in the app: RepackViewModel.AcardSelected/Deselected).
            app.On<EmployeeTimeReq>("GET,POST", "api/SpecialAcard/employee/new", r =>
            {
                if (string.IsNullOrWhiteSpace(r.EmployeeName))
                {
                    throw new ApiError("EmployeeName is required");
                }
                var e = Db.EmployeeTimes.FirstOrDefault(x => x.EndTime == null && Api.Same(x.EmployeeName, r.EmployeeName))
                    ?? new EmployeeTime { Id = Api.NextId(Db.EmployeeTimes, x => x.Id), EmployeeName = r.EmployeeName, StartTime = Clock.Now };
                Claim(e, r.AcardId);
                if (!Db.EmployeeTimes.Contains(e))
                {
                    Db.EmployeeTimes.Add(e);
                }
                return Db.EmployeeTimeJson(e);
            });
            app.On<EmployeeTimeReq>("GET,POST", "api/SpecialAcard/employee/active", r =>
                Db.EmployeeTimeJson(Db.EmployeeTimes.FirstOrDefault(x => x.EndTime == null && Api.Same(x.EmployeeName, r.EmployeeName))));
            app.On<EmployeeTimeReq>("GET", "api/SpecialAcard/employee/get", r =>
                Db.EmployeeTimes.FirstOrDefault(x => x.Id == r.Id) is EmployeeTime e ? Db.EmployeeTimeJson(e) : Api.NotFound("Employee time not found"));
            app.On<EmployeeTimeReq>("POST", "api/SpecialAcard/repack/add", r =>
            {
                Claim(Find(r), r.AcardId);
                return Api.Status();
            });
            app.On<EmployeeTimeReq>("POST", "api/SpecialAcard/repack/remove", r =>
            {
                Find(r).AcardIds.Remove(r.AcardId);
                return Api.Status();
            });
            app.On<EmployeeTimeReq>("POST", "api/SpecialAcard/employee/delete", r =>
            {
                Db.EmployeeTimes.Remove(Find(r));
                return Api.Status();
            });
            // Closing ends the employee time and every record still running.
            app.On<EmployeeTimeReq>("PUT", "api/SpecialAcard/employee/close", r =>
            {
                var e = Find(r);
                e.EndTime = Clock.Now;
                e.TimeRecords.Where(x => x.EndTime == null).ToList().ForEach(x => x.EndTime = e.EndTime);
                return Api.Status();
            });

            // Time records: add starts one on a line (Id) of the employee time; update ends record Id.
            app.On<TimeReq>("POST", "api/SpecialAcard/repack/time/add", r =>
            {
                var e = Find(new EmployeeTimeReq { EmployeeTimeId = r.EmployeeTimeId });
                StartRecord(e, r.Id);
                return Api.Status();
            });
            app.On<TimeReq>("PUT", "api/SpecialAcard/repack/time/update", r =>
            {
                var e = Find(new EmployeeTimeReq { EmployeeTimeId = r.EmployeeTimeId });
                var record = e.TimeRecords.FirstOrDefault(x => x.Id == r.Id) ?? throw new ApiError($"Time record {r.Id} not found");
                var end = r.EndTime ?? Clock.Now;
                if (end < record.StartTime)
                {
                    throw new ApiError("EndTime is before the record's StartTime");
                }
                record.EndTime = end;
                return Api.Status();
            });
        }

        static EmployeeTime Find(EmployeeTimeReq r)
        {
            int id = r.EmployeeTimeId != 0 ? r.EmployeeTimeId : r.Id;
            return Db.EmployeeTimes.FirstOrDefault(x => x.Id == id) ?? throw new ApiError($"Employee time {id} not found");
        }

        static void Claim(EmployeeTime e, int lineId)
        {
            if (lineId == 0)
            {
                return;
            }
            var other = Db.EmployeeTimes.FirstOrDefault(x => x != e && x.EndTime == null && x.AcardIds.Contains(lineId));
            if (other != null)
            {
                throw new ApiError($"A-card line {lineId} is already selected by {other.EmployeeName}");
            }
            if (Db.LineById(lineId) == null)
            {
                throw new ApiError($"A-card line {lineId} not found");
            }
            if (!e.AcardIds.Contains(lineId))
            {
                e.AcardIds.Add(lineId);
                StartRecord(e, lineId);
            }
        }

        static void StartRecord(EmployeeTime e, int lineId)
        {
            if (Db.LineById(lineId) == null)
            {
                throw new ApiError($"A-card line {lineId} not found");
            }
            e.TimeRecords.Add(new TimeRecord { Id = Api.NextId(Db.EmployeeTimes.SelectMany(x => x.TimeRecords), x => x.Id), AcardId = lineId, StartTime = Clock.Now });
        }

        static List<object> Pending(int typeId)
        {
            return Db.AcardHeaders.Where(h => h.TypeId == typeId).SelectMany(h => h.Lines)
                .Where(l => l.ProcessedDate == null).OrderBy(l => l.Acard_Num_Ref).ThenBy(l => l.LineId).Select(Db.LineJson).ToList();
        }

        /// <summary>A-cards whose receiver number is an OCR line or a token of one.</summary>
        static object Validate(List<string> lines)
        {
            var tokens = lines.Where(l => l != null).SelectMany(l => new[] { l.Trim() }.Concat(Regex.Split(l, @"[^A-Za-z0-9\-]+")))
                .Where(t => t.Length > 0).ToList();
            var found = Db.AcardHeaders.Where(h => tokens.Any(t => Api.Same(t, h.ACARD_NUM_REF)))
                .Select(h => new { acardNumber = h.ACARD_NUM_REF, pO_Num = h.PO_Num, intlPart = h.Intl_Part }).ToList();
            return new { acards = found };
        }

        static string NewPartNo(Container c)
        {
            int n = c.id;
            while (Db.Containers.Any(x => Api.Same(x.partNo, $"CNT-{n}")))
            {
                n++;
            }
            return $"CNT-{n}";
        }

        static void Fill(Container c, ContainerSaveReq r)
        {
            c.description = r.Description;
            c.length = (double)r.Length;
            c.width = (double)r.Width;
            c.height = (double)r.Height;
            c.squareInches = (int)(c.length * c.width);
            c.bom = Boms(c.id, r.Boms);
        }

        static List<Bom> Boms(int containerId, List<BomReq> boms)
        {
            int next = Api.NextId(Db.Containers.SelectMany(x => x.bom), x => x.id);
            return (boms ?? new List<BomReq>()).Select((b, i) => new Bom
            {
                id = next + i, inventory_Id = containerId, rawMaterialId = b.MaterialId, bomTypeId = b.BomTypeId,
                inchesUsedLength = b.Length, inchesUsedWidth = b.Width, quantity = (decimal)b.Quantity,
            }).ToList();
        }
    }
}
