/*
 * A plain data record: every member is an auto-property with no checks, so any value, null strings
 * included, is kept exactly as set.
 */
namespace PelvoFen.Models
{
    /// <summary>
    /// A woodshop material taken or returned for an A-card.
    /// </summary>
    public class Transaction
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public string InventoryDescription { get; set; }
        /// <summary>
        /// Nothing here keeps InventoryItem in step with InventoryId or InventoryDescription.
        /// </summary>
        public InventoryItem InventoryItem { get; set; }
        public string TransactionType { get; set; }
        public decimal TransactionQty { get; set; }
        public string WholePartial { get; set; }
        public double PostUsageLength { get; set; }
        public double PostUsageWidth { get; set; }
    }
}
