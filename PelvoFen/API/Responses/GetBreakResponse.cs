/*
 * An ApiResult describing one break for a workcenter: its date, start and end, a message, and
 * whether work continues afterwards.
 */
using System;

namespace PelvoFen.Api.Responses
{
    public class GetBreakResponse : ApiResult
    {
        public int id { get; set; }
        public DateTime date { get; set; }
        public int workcenterId { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string Message { get; set; }
        public bool ContinueAfterBreak { get; set; }
    }
}
