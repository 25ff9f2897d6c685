/*
 * Describes a billing lookup for an Acard at api/billing/AcardBilling, carrying Acard, PONum and
 * IntlPart, and reads the reply as GetAcardBillingResponse.
 */
using PelvoFen.Api.Responses;
using System;

namespace PelvoFen.Api.Requests
{
    public class GetAcardBillingRequest : ApiRequest<GetAcardBillingResponse>
    {
        public string Acard { get; set; }
        public string PONum { get; set; }
        public string IntlPart { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            // Only the path changes; everything else stays as the base builder set it.
            builder.Path = "api/billing/AcardBilling";

            return builder;
        }
    }
}
