/*
 * View model for one Acard header and its lines. The constructor starts Lines as an empty HashSet,
 * so a fresh object never has null Lines and adding a line needs no setup. Nullable StatusId and
 * the nullable dates stay null until set.
 */
using System;
using System.Collections.Generic;

namespace PelvoFen.Api.ViewModels
{
    public class AcardHeader
    {
        public AcardHeader()
        {
            // By default a HashSet compares AcardLine items by reference, so adding the same
            // instance twice stores it once.
            Lines = new HashSet<AcardLine>();
        }

        public int Id { get; set; }
        public string ACARD_NUM_REF { get; set; }
        public string Intl_Part { get; set; }
        public string PO_Num { get; set; }
        public DateTime Acard_Date { get; set; }
        public double Begin_Qty { get; set; }
        public double PkgQty { get; set; }
        public int? StatusId { get; set; }
        public string Supplier_Name { get; set; }
        public bool Import_Flag { get; set; }
        public DateTime? Importdate { get; set; }
        public bool Bom_Flag { get; set; }
        public string ChangeLog { get; set; }
        public int ImportLineId { get; set; }
        public DateTime? ReadyForInvoiceDate { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceWeek { get; set; }
        public string Line_Charge_CD { get; set; }
        public double Line_Charge_Price { get; set; }
        public virtual ICollection<AcardLine> Lines { get; set; }
        public string StatusName { get; set; }
    }
}
