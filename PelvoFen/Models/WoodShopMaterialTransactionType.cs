/*
 * Numbering starts at 6, so Planned is 6 and Returned is implicitly 7.
 */
namespace PelvoFen.Models
{
    public enum WoodShopMaterialTransactionType
    {
        Planned=6,
        Returned
    }
}
