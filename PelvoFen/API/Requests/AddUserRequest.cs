/*
 * Creates or updates a user by posting the id, username, password, names and active flag as JSON
 * to api/timestudy/upsert-user, and reads the reply as AddUserResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;
    using System.Net.Http;

    public class AddUserRequest : ApiRequest<AddUserResponse>
    {
        public int Id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        /// <summary>
        /// Defaults to true, so a request is sent for an active user unless the caller clears it.
        /// </summary>
        public bool IsActive { get; set; } = true;

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/upsert-user";

            return ub;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
