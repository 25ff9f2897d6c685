/*
 * Records material usage for an ACard by posting the container, its quantity, the time study, the
 * ACard header, the work center and the materials list to api/Inventory/addusage, and reads the
 * reply as StatusResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Models;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    public class AddInventoryTransactionsByACardRequest : ApiRequest<StatusResponse>
    {
        public int ContainerId { get; set; }
        public int ContainerQty { get; set; }
        public int TimeStudyId { get; set; }
        public int ACardHeaderId { get; set; }
        public int WorkCenterId { get; set; }
        public List<WoodShopMaterial> Materials { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var ub = base.GetUriBuilder();

            // The leading slash yields the same absolute path the other requests get, since
            // UriBuilder prefixes a slash when one is missing.
            ub.Path = "/api/Inventory/addusage";

            return ub;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
