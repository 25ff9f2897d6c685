/*
 * Posts a device id, identifier, timestamp and workcenter as JSON to api/Error/Add-Diagnostic with
 * no auth header, and reads a successful reply back into this same type.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Models;
    using System;

    public class AddDiagnostic : ApiRequest<AddDiagnostic>
    {
        public Guid deviceId { get; set; }
        public string uniqueIdentifier { get; set; }
        public DateTime dateTime { get; set; }
        public int workcenterId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/Error/Add-Diagnostic";

            return ub;
        }

    }
}
