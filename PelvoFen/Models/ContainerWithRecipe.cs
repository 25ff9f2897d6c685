/*
 * Shape of a container inventory item tied to one recipe, with that recipe's BOM detail lines.
 */
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class ContainerWithRecipe
    {

        public int id { get; set; }
        public int inventoryId { get; set; }
        public string uniqueRecipe { get; set; }
        public List<Bomdetail> bomDetails { get; set; }

        /// <summary>
        /// Each line refers back through inventory_Id and inventoryLumberRecipeId, and uses an
        /// integer quantity and float inch measures.
        /// </summary>
        public class Bomdetail
        {
            public int id { get; set; }
            public int inventory_Id { get; set; }
            public int inventoryLumberRecipeId { get; set; }
            public int rawMaterialId { get; set; }
            public int quantity { get; set; }
            public float inchesUsedLength { get; set; }
            public float inchesUsedWidth { get; set; }
            public int bomTypeId { get; set; }
        }


    }
}
