/*
 * Holds a fixed list of bill-of-materials types that every new instance fills in its constructor.
 * The ten entries fall into three Material groups: five Wood (ids 1 to 5), four DW (6 to 9) and
 * one Fold (10). For the Wood and DW groups, Name is a material prefix plus Label. Because the
 * constructor already fills BOMTypes, Json.NET's default handling would append any deserialized
 * entries to these ten rather than replace them.
 */
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class GetInventoryBOMTypeResponse
    {
        public List<GetInventoryBOMTypeResponse.BOMType> BOMTypes { get; set; }

        public GetInventoryBOMTypeResponse()
        {
            // Ids run from 1 to 10 in insertion order, so an entry's index is its Id minus one,
            // and neither Id nor Name repeats. Labels do repeat: Ends and Sides appear under both
            // Wood and DW, so a Label alone cannot pick one entry.
            BOMTypes = new List<GetInventoryBOMTypeResponse.BOMType>();
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 1,
                Name = "WRunner",
                Material = "Wood",
                Label = "Runner",
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 2,
                Name = "WEnds",
                Material = "Wood",
                Label = "Ends"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 3,
                Name = "WSides",
                Material = "Wood",
                Label = "Sides"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 4,
                Name = "WVertical",
                Material = "Wood",
                Label = "Vertical"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 5,
                Name = "WBlock",
                Material = "Wood",
                Label = "Block"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 6,
                Name = "DWEnds",
                Material = "DW",
                Label = "Ends"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 7,
                Name = "DWSides",
                Material = "DW",
                Label = "Sides"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 8,
                Name = "DWTop",
                Material = "DW",
                Label = "Top"
            });
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 9,
                Name = "DWBottom",
                Material = "DW",
                Label = "Bottom"
            });
            // The only Fold entry; its Name, Folds, does not follow the prefix-plus-Label pattern
            // of the others.
            BOMTypes.Add(new GetInventoryBOMTypeResponse.BOMType()
            {
                Id = 10,
                Name = "Folds",
                Material = "Fold",
                Label = "Fold"
            });

        }
        /// <summary>
        /// One entry of the list: Material groups the entries, and Label is the part name without
        /// the material prefix.
        /// </summary>
        public class BOMType
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Material { get; set; }
            public string Label { get; set; }
        }
    }
}
