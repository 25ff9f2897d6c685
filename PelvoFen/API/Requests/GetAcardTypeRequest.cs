/*
 * Fetches the list of Acard types with GET from api/SpecialAcard/acard-type, taking its token and
 * its builder from Settings instead of the base class.
 */
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Response;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetAcardTypeRequest : ApiRequest<List<GetAcardTypeResponse>>
    {
        public string EmployeeName { get; set; }

        /// <summary>
        /// Returns the stored token's string form, or an empty string when that form is empty.
        /// </summary>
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

            builder.Path = "api/SpecialAcard/acard-type";

            // The query from GetUriBuilderQueryString is added only for GET; since GetHttpMethod
            // here always returns GET, it is always added.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
