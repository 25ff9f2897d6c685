/*
 * Asks for the expected usage of a container for a quantity at api/inventory/get-expected-usage,
 * reading a List<PreUsageExpected>.
 */
using System;
using System.Collections.Generic;
using PelvoFen.Models;

namespace PelvoFen.Api.Requests
{
    public class GetExpectedUsage : ApiRequest<List<PreUsageExpected>>
    {
        public int ContainerId { get; set; }
        public int Quantity { get; set; }

        /// <summary>
        /// No GetHttpMethod override, so the verb is ApiRequest's default.
        /// </summary>
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "api/inventory/get-expected-usage";

            return builder;
        }
    }
}
