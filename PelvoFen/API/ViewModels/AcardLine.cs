/*
 * Holds the fields of one card line as a view model that also extends ApiResult.
 */
using PelvoFen.Api.Responses;
using System;

namespace PelvoFen.Api.ViewModels
{
    /// <summary>
    /// One billing card line. Editing is allowed by default and the background starts as
    /// "Transparent".
    /// </summary>
    public class AcardLine : ApiResult
    {
        public int LineId { get; set; }
        public int AcardHeaderId { get; set; }
        public string Acard_Num_Ref { get; set; }
        public string Intl_Part { get; set; }
        public string PO_Num { get; set; }
        public decimal Qty_Shipped { get; set; }
        public decimal PO_Qty { get; set; }
        /// <summary>
        /// Unlike Qty_Shipped and PO_Qty, this is a double, so combining it with them in C#
        /// arithmetic needs an explicit cast.
        /// </summary>
        public double ScrapQty { get; set; }
        /// <summary>
        /// Nullable, so null means no processed date is set.
        /// </summary>
        public DateTime? ProcessedDate { get; set; }
        public string SelectedBy { get; set; }
        public bool IsSelected { get; set; }
        public int EmployeeTimeId { get; set; }
        public bool AllowEdit { get; set; } = true;
        public string BackgroundColor { get; set; } = "Transparent";
    }
}
