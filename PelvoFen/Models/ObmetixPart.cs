namespace PelvoFen.Models
{
    /// <summary>
    /// A supplier part; the app reads none of its fields.
    /// </summary>
    public class ObmetixPart
    {
    }
}
