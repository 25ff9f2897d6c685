/*
 * Posts the break's workcenter, date, start time and end time as JSON to api/Breaks with no auth
 * header, and reads a successful reply into an AddDiagnostic object.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Models;
    using System;

    public class AddBreak : ApiRequest<AddDiagnostic>
    {
        public int Id { get; set; }
        public int workcenterId { get; set; }
        public DateTime date { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/Breaks";

            return ub;
        }
    }
}
