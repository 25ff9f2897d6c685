/*
 * Bindable container item with part number, dimensions and a bill of materials, plus the recipes
 * it can be built from and the selected one. Bom lines refer to raw materials and inventory items
 * by id, with the lengths and widths used. InventoryLumberRecipe groups such lines under a recipe
 * string. Of all these properties, only IsSelected raises a change event.
 */
using System.Collections.Generic;
using static PelvoFen.Api.Requests.CreateContainerRequest;

namespace PelvoFen.Models
{
    public class Container : BaseModel
    {
        /// <summary>
        /// Backing store for IsSelected, held as a string.
        /// </summary>
        string isSelected { get; set; }

        public int id { get; set; }
        public int typeId { get; set; }
        public string partNo { get; set; }
        public string description { get; set; }
        public double length { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public int squareInches { get; set; }
        /// <summary>
        /// Defaults to 0 rather than null, so a new container has a parent id of 0 until one is
        /// set.
        /// </summary>
        public int? parentId { get; set; } = 0;
        public int RecipeId { get; set; }

        public string IsSelected
        {
            get => isSelected;
            set 
            {
                isSelected = value; 
                OnPropertyChanged("IsSelected"); 
            }
        }
        public List<Bom> bom { get; set; }

        public List<InventoryLumberRecipe> Recipes { get; set; }
        public InventoryLumberRecipe SelectedRecipe { get; set; }

        public class Bom
        {
            public int id { get; set; }
            public int inventory_Id { get; set; }
            public int rawMaterialId { get; set; }
            public double inchesUsedLength { get; set; }
            public double inchesUsedWidth { get; set; }
            public int? bomTypeId { get; set; }
            public decimal quantity { get; set; }
            public InventoryItem inventoryItem { get; set; }
        }

        public class InventoryLumberRecipe
        {
            public int Id { get; set; }
            public int InventoryId { get; set; }
            public string UniqueRecipe { get; set; }
            /// <summary>
            /// Starts as an empty list, so BOMDetails is not null on a new recipe unless it is
            /// reassigned.
            /// </summary>
            public List<Bom> BOMDetails { get; set; } = new List<Bom>();
        }
    }
}
