/*
 * Removes an Acard from an employee time entry via api/SpecialAcard/repack/remove, taking its
 * token and builder from Settings and reading a StatusResponse.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class RemoveAcardFromEmployeeTimeRequest:ApiRequest<StatusResponse>
    {
        public int EmployeeTimeId { get; set; }
        public int AcardId { get; set; }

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

            builder.Path = "api/SpecialAcard/repack/remove";

            // GetHttpMethod is inherited from ApiRequest here, so the query string is set only if
            // that default is GET.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }

    }
}
