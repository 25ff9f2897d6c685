/*
 * Holds one Inventory in the property named inventory. The nested class raises change
 * notifications through BaseModel only for WholePartialUnit and the three visibility flags. The
 * id, description, size and PreUsageInventoryQuantity properties are plain auto-properties that
 * notify nothing when set.
 */
namespace PelvoFen.Models
{
    /// <summary>
    /// An inventory item with its material and how it is counted.
    /// </summary>
    public class InventoryItem
    {
        public Inventory inventory { get; set; }

        /// <summary>
        /// The material; the visibility flags follow the unit it is taken in.
        /// </summary>
        public class Inventory : BaseModel
        {
            /// <summary>
            /// Nothing in this class derives these flags from WholePartialUnit, so setting the unit
            /// alone leaves them unchanged.
            /// </summary>
            private bool quantityFieldVisible;
            private bool lengthVisible;
            private bool widthVisible;
            private WholePartialUnit wholePartialUnit;

            public int id { get; set; }
            public string description { get; set; }
            public string extendedDescription { get; set; }
            public double length { get; set; }
            public double width { get; set; }
            public WholePartialUnit WholePartialUnit
            {
                get => wholePartialUnit;
                set
                {
                    wholePartialUnit = value;
                    OnPropertyChanged(nameof(WholePartialUnit));
                }
            }

            /// <summary>
            /// Changes to this value are not announced, so a bound view shows only the value it
            /// read when it bound.
            /// </summary>
            public int PreUsageInventoryQuantity { get; set; }

            public bool QuantityFieldVisible
            {
                get => quantityFieldVisible;
                set
                {
                    quantityFieldVisible = value;
                    OnPropertyChanged(nameof(QuantityFieldVisible));
                }
            }

            public bool LengthVisible
            {
                get => lengthVisible;
                set
                {
                    lengthVisible = value;
                    OnPropertyChanged(nameof(LengthVisible));
                }
            }

            public bool WidthVisible
            {
                get => widthVisible;
                set
                {
                    widthVisible = value;
                    OnPropertyChanged(nameof(WidthVisible));
                }
            }
        }
    }
}
