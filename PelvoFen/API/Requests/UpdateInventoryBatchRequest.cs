/*
 * Updates an inventory batch's open state at api/timestudy/updatebatch with ApiRequest's default
 * verb, reading a StatusResponse.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Text.Json.Serialization;

namespace PelvoFen.Api.Requests
{
    public class UpdateInventoryBatchRequest:ApiRequest<StatusResponse>
    {
        public int BatchId { get; set; }
        public bool IsBatchOpen { get; set; }
        public string CompareUser { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            // The path sits under timestudy, not under inventory like the other batch requests.
            builder.Path = "api/timestudy/updatebatch";        

            return builder;
        }
    }
}
