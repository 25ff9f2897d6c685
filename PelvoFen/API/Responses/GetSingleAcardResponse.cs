/*
 * An ApiResult for one Acard line: its line and header ids, reference, part and PO numbers,
 * shipped and scrap quantities, and a nullable ProcessedDate.
 */
using System;

namespace PelvoFen.Api.Responses
{
    public class GetSingleAcardResponse : ApiResult
    {
        public int LineId { get; set; }
        public int AcardHeaderId { get; set; }
        public string Acard_Num_Ref { get; set; }
        public string Intl_Part { get; set; }
        public string PO_Num { get; set; }
        public double Qty_Shipped { get; set; }
        public double ScrapQty { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
   
}
