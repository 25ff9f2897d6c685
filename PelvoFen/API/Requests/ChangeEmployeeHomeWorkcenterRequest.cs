/*
 * Sets an employee's home workcenter by sending both ids as JSON in a PUT to
 * api/account/set-workcenter, and reads a success as StatusResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    class ChangeEmployeeHomeWorkcenterRequest : ApiRequest<StatusResponse>
    {
        public int employeeId { get; set; }
        public int workcenterId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/account/set-workcenter";

            return ub;
        }

        /// <summary>
        /// A PUT still carries the JSON body, since Dispatch attaches content for POST and PUT
        /// alike.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
    }
}
