/*
 * Wraps a server DateTime; its status lives in the inherited Result.
 */
using System;

namespace PelvoFen.Api.Responses
{
    public class GetServerTimeResponse : ApiResponse
    {
        public DateTime ServerDate { get; set; }
    }
}
