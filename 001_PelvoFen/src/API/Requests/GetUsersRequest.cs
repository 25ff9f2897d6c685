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
            var builder = Settings.builder;
            var method = GetHttpMethod();

            // This replaces the earlier Settings.builder value, so the base class builder is the
            // one actually used.
            builder = base.GetUriBuilder();
            builder.Path = "api/account/users";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
