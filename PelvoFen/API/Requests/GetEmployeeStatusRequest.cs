/*
 * Defines a POST to api/ClockIn/employee-status that carries id and username, typed on
 * EmployeeStatus.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetEmployeeStatusRequest : ApiRequest<EmployeeStatus>
    {
        public int id { get; set;  }
        public string username { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            // Written as ClockIn here, while the other clock-in paths use lowercase clockin.
            builder.Path = $"api/ClockIn/employee-status";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
