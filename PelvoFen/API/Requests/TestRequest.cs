/*
 * Calls api/SpecialAcard/employee/active, the same path as GetActiveEmployeeTimeRequest, but
 * through ApiRequest with an EmployeeName field, reading a GetActiveEmployeeTimeResponse.
 */
using VelveRiaApiHelper.Models.Response;
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class TestRequest : ApiRequest<GetActiveEmployeeTimeResponse>
    {
        public string EmployeeName { get; set; }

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

            // The query from GetUriBuilderQueryString is set only when the inherited method is
            // GET.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }
    }
}
