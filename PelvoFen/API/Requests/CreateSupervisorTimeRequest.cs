/*
 * Posts a supervisor count, start and end times and a workcenter to api/supervisor, and reads the
 * reply as GetSupervisorResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    public class CreateSupervisorTimeRequest : ApiRequest<GetSupervisorResponse>
    {
        public int NumberOfSupervisors { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// The workcenter is sent as a string, not a numeric id.
        /// </summary>
        public string WorkCenter { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/supervisor";
            return ub;
        }
    }
}
