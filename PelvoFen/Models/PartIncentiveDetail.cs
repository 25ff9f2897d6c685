namespace PelvoFen.Models
{
    /// <summary>
    /// Incentive detail of a part; the app reads none of its fields.
    /// </summary>
    public class PartIncentiveDetail
    {
    }
}
