namespace PelvoFen.Models
{
    /// <summary>
    /// The on-hand quantity of one inventory item.
    /// </summary>
    public class OHInventory
    {
        public int id { get; set; }
        public decimal endOH { get; set; }
    }
}
