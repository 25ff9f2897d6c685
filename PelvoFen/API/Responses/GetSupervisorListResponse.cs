/*
 * Wraps a list of GetSupervisorResponse records under Response.
 */
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class GetSupervisorListResponse
    {
        public List<GetSupervisorResponse> Response { get; set; }
    }
}
