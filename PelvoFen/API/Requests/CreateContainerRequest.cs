/*
 * Creates a container by posting its description, optional parent, IntlPart, dimensions and bill
 * of materials to api/billing/add-container, and reads the reply as CreateContainerResponse.
 * CreateRecipeRequest reuses the nested BOM model and its enum.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Collections.Generic;

    public class CreateContainerRequest : ApiRequest<CreateContainerResponse>
    {
        public enum InventoryBomType
        {
            /// <summary>
            /// Values start at 1, so default(InventoryBomType), which is 0, matches no named
            /// member.
            /// </summary>
            WRunner = 1,
            WEnds = 2,
            WSides = 3,
            WVertical = 4,
            WBlock = 5,
            DWEnds = 6,
            DWSides = 7,
            DWTop = 8,
            DWBottom = 9,
            Folds = 10
        }

        public string Description { get; set; }
        /// <summary>
        /// Left unset, ParentId is written as null in the body.
        /// </summary>
        public int? ParentId { get; set; }
        public string IntlPart { get; set; }
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public List<CreateContainerBomModel> Boms { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var ub = base.GetUriBuilder();

            ub.Path = "api/billing/add-container";

            return ub;
        }

        public class CreateContainerBomModel
        {
            public InventoryBomType BomTypeId { get; set; }
            public int MaterialId { get; set; }
            /// <summary>
            /// BOM sizes and quantity are double, while the container's own sizes are decimal.
            /// </summary>
            public double Length { get; set; }
            public double Width { get; set; }
            public double Quantity { get; set; }
        }
    }
}
