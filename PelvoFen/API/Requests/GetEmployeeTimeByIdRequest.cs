/*
 * Fetches one employee time entry with GET from api/SpecialAcard/employee/get, taking its token
 * and builder from Settings and reading a GetActiveEmployeeTimeByIdResponse.
 */
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Response;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetEmployeeTimeByIdRequest:ApiRequest<GetActiveEmployeeTimeByIdResponse>
    {
        public int Id { get; set; }

        protected override string GetAuthToken()
        {
            var token = Settings.GetAuthToken();

            if (!string.IsNullOrEmpty(token.ToString()))
            {
                return token.ToString();
            }

            return "";
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = Settings.builder;

            var method = this.GetHttpMethod();

            builder.Path = "api/SpecialAcard/employee/get";

            // GetHttpMethod always returns GET here, so the query from GetUriBuilderQueryString is
            // always set on the builder.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }
    }
}
