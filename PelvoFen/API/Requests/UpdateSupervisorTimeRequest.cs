/*
 * Sends one supervisor time record with PUT to the supervisor endpoint and expects a string reply.
 * The properties hold the record's id, head count, start and end times and work center name.
 */
using System;
using PelvoFen.Api;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class UpdateSupervisorTimeRequest: ApiRequest<string>
    {
        public int Id { get; set; }
        public int NumberOfSupervisors { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string WorkcenterName { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/supervisor";
            return builder;
        }
        protected override HttpMethod GetHttpMethod()
        {
            // PUT here, where the other update requests in these files use POST.
            return HttpMethod.Put;
        }
    }
}
