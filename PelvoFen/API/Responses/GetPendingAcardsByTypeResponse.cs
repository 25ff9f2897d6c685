/*
 * An ApiResult carrying a list of AcardLine view-model rows.
 */
using PelvoFen.Api.ViewModels;
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class GetPendingAcardsByTypeResponse : ApiResult
    {
        public List<AcardLine> Acards { get; set; }
    }
}
