/*
 * Extends the helper library's GetActiveEmployeeTimeRequest so the call takes its token and
 * builder from Settings and targets api/SpecialAcard/employee/active.
 */
using System;
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Response;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetActiveEmployeeTimeRequest : VelveRiaApiHelper.Models.Request.GetActiveEmployeeTimeRequest
    {
        protected override string GetAuthToken()
        {
            var token = Settings.GetAuthToken();

            if (!string.IsNullOrEmpty(token.ToString()))
            {
                return token.ToString();
            }

            return "";
        }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = Settings.builder;

            var method = this.GetHttpMethod();

            builder.Path = "api/SpecialAcard/employee/active";

            // Query parameters are added only when the inherited GetHttpMethod gives GET;
            // otherwise Query stays as Settings.builder had it.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }
    }
}
