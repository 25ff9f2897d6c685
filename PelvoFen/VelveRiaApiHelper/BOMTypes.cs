using System.Collections.Generic;
using System.Linq;
using PelvoFen.Api.Responses;

namespace VelveRiaApiHelper
{
    /// <summary>
    /// The BOM types the woodshop records, by bomTypeId: B to F are cut in wood cutting, the
    /// others in the later stages.
    /// </summary>
    public enum BOMType
    {
        B = 1,
        C,
        D,
        E,
        F,
        G,
        H,
        ECoreThickness,
        EFSubLine,
        EFMainLine
    }

    /// <summary>
    /// The description of each BOM type, from the inventory BOM type list.
    /// </summary>
    public class InventoryBOMTypesTable
    {
        public List<InventoryBOMType> InventoryBOMTypes { get; set; } = new GetInventoryBOMTypeResponse().BOMTypes
            .Select(x => new InventoryBOMType { Id = x.Id, Description = x.Label }).ToList();

        public class InventoryBOMType
        {
            public int Id { get; set; }
            public string Description { get; set; }
        }
    }
}
