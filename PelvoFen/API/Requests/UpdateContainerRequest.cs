/*
 * Updates a container's description, part, dimensions and Boms lines with PUT to
 * api/billing/container/update, reading a CreateContainerResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Responses;
using PelvoFen.Models;

namespace PelvoFen.Api.Requests
{
    public class UpdateContainerRequest : ApiRequest<CreateContainerResponse>
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string IntlPart { get; set; }
        /// <summary>
        /// Dimensions are decimal, so values such as 12.5 keep their exact decimal form.
        /// </summary>
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public List<CreateContainerBomModel> Boms { get; set; }

        public UpdateContainerRequest()
        {
            // Starts Boms as an empty list so callers can add lines at once without a null check.
            Boms = new List<CreateContainerBomModel>();
        }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/billing/container/update";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
    }
}
