namespace PelvoFen.Models
{
    /// <summary>
    /// One material taken or returned by the woodshop for an A-card.
    /// </summary>
    public class WoodShopMaterial
    {
        public int InventoryId { get; set; }
        public bool IsPartial { get; set; }
        public int TransactionTypeId { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public int Quantity { get; set; }
    }
}
