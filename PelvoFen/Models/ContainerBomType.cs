/*
 * Numbers the bill-of-materials part kinds from 1 to 10, with no member for 0.
 */
namespace PelvoFen.Models
{
    public class ContainerBomType
    {
        public enum InventoryBomType : int
        {
            WRunner = 1,
            WEnds = 2,
            WSides = 3,
            WVertical = 4,
            WBlock = 5,
            DWEnds = 6,
            DWSides = 7,
            DWTop = 8,
            DWBottom = 9,
            Folds= 10
        }
    }
}
