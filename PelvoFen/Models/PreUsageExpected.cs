namespace PelvoFen.Models
{
    /// <summary>
    /// A material a container build is expected to use, by BOM type.
    /// </summary>
    public class PreUsageExpected
    {
        public int inventoryId { get; set; }
        public int? typeId { get; set; }
    }
}
