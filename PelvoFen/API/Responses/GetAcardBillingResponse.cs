/*
 * An ApiResult that also carries a list of AcardBillingResponse entries.
 */
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class GetAcardBillingResponse : ApiResult
    {        
        public List<AcardBillingResponse> Acards { get; set; }
    }
}
