/*
 * An ApiResult holding a device's Guid, a unique identifier string, a timestamp and a workcenter
 * id.
 */
using System;

namespace PelvoFen.Api.Responses
{
    public class GetDiagnosticResponse : ApiResult
    {
        public Guid deviceId { get; set; }
        public string uniqueIdentifier { get; set; }
        public DateTime dateTime { get; set; }
        public int workcenterId { get; set; }
    }
}
