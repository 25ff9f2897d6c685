/*
 * Describes a POST to the timestudy update-review path that carries one review update: the record
 * and time study ids, start, end and clock-out times, the employee, a username and notes. The
 * answer is a plain StatusResponse, not a typed result.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class UpdateTransactionPastClockOutRequest : ApiRequest<StatusResponse>
    {
        public int id { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public DateTime clockout { get; set; }
        public int timestudyId { get; set; }
        public int employeeId { get; set; }
        public string username { get; set; }
        public string reviewNotes { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/update-review";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
