/*
 * Sends Username and Password with ApiRequest's default verb to one of two login paths, chosen
 * from the Host stored in the app's properties.
 */
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace PelvoFen.Api.Requests
{
    public class LoginRequest : ApiRequest<LoginResponse>
    {
        public string Username { get; set; }

        public string Password { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            // A missing Host key is treated as an empty string.
            var host = Application.Current.Properties.ContainsKey("Host") ? Application.Current.Properties["Host"] : string.Empty;
            // A Host containing timestudyapi picks api/account/logindb; an empty or any other Host
            // picks api/account/login.
            if (!string.IsNullOrEmpty(host.ToString()) && host.ToString().Contains("timestudyapi"))
            {
                builder.Path = $"api/account/logindb";
            }
            else
            {
                builder.Path = $"api/account/login";
            }
            return builder;
        }
    }
}
