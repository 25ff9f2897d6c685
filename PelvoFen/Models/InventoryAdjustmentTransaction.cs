using PelvoFen.Api.Responses;

namespace PelvoFen.Models
{
    /// <summary>
    /// A return or removal of raw material against an A-card, edited before it is posted.
    /// </summary>
    public class InventoryAdjustmentTransaction : BaseModel
    {
        public AcardBillingResponse ACard { get; set; }
        public int? ACardId { get; set; }
        public decimal AdjustmentQuantity { get; set; }
        public decimal AdjustmentQuantityInches { get; set; }
        public int InventoryId { get; set; }
        public string Memo { get; set; }
        public string RawMaterialDescription { get; set; }
        public string RawMaterialType { get; set; }
        public string TransactionType { get; set; }
    }
}
