/*
 * An ApiResult carrying a list of AcardResponse rows, each with a LineID, AcardNumber and
 * IntlPart.
 */
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{    
    public class GetAcardResponse : ApiResult
    {        
        public List<AcardResponse> Acards { get; set; }
    }
    public class AcardResponse
    {
        public int LineID { get; set; }
        public string AcardNumber { get; set; }
        public string IntlPart { get; set; }
    }
}
