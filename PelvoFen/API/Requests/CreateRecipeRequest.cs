/*
 * Posts an inventory id and its BOM lines to api/billing/add-recipe and reads the reply as
 * CreateRecipeResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Collections.Generic;

    public class CreateRecipeRequest : ApiRequest<CreateRecipeResponse>
    {
        public int InventoryId { get; set; }
        /// <summary>
        /// Uses the BOM model nested in CreateContainerRequest, so both requests send the same line
        /// shape.
        /// </summary>
        public List<CreateContainerRequest.CreateContainerBomModel> Boms { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var ub = base.GetUriBuilder();

            ub.Path = "api/billing/add-recipe";

            return ub;
        }
    }
}
