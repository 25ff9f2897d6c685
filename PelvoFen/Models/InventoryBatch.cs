namespace PelvoFen.Models
{
    /// <summary>
    /// An open inventory batch; the app reads none of its fields.
    /// </summary>
    public class InventoryBatch
    {
    }
}
