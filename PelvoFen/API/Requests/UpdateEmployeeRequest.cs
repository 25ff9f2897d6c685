/*
 * Updates an employee account with PUT to api/users, carrying id, login, active flag, home work
 * center and an optional employee number, and reads a StatusResponse; the class is internal.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    class UpdateEmployeeRequest : ApiRequest<StatusResponse>
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public int HomeWorkcenterId { get; set; }
        /// <summary>
        /// Nullable, so an employee without a number can be left null.
        /// </summary>
        public int? EmployeeNumber { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/users";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
    }
}
