/*
 * Holds a recipe's ids, UniqueRecipe text and Bom lines, with the Bom type nested in Container.
 */
using static PelvoFen.Models.Container;
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class CreateRecipeResponse
    {
        public int Id { get; set; }
        public int InventoryId { get; set; }
        public string UniqueRecipe { get; set; }
        public List<Bom> BOMDetails { get; set; }
    }
}
