/*
 * Describes a GET request for the users list that reuses the base class's URI builder and sets
 * only its path.
 */
using System;
using System.Net.Http;
using PelvoFen.Models;
using PelvoFen.Helpers;
using Xamarin.Forms;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Gets the users with GET from api/account/users.
    /// </summary>
    public class GetUsersRequest : ApiRequest<Employees>
    {
        protected override UriBuilder GetUriBuilder()
        {
            // Only Path is replaced here; every other part of the URI stays as the base method
            // returns it.
            var builder = base.GetUriBuilder();
            builder.Path = "api/account/users";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
