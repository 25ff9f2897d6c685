/*
 * Points the VelveRiaApiHelper close-employee-time request at api/SpecialAcard/employee/close as a
 * PUT. It uses the builder held in Settings and the stored auth token.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using VelveRiaApiHelper.Models.Request;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;

    public class CloseEmployeeTimeRequest : VelveRiaApiHelper.Models.Request.CloseEmployeeTimeRequest
    {
        /// <summary>
        /// Returns the stored token as text, or an empty string when the stored value is empty.
        /// </summary>
        protected override string GetAuthToken()
        {
            object authorizationToken = Settings.GetAuthToken();
            // if not null, return token
            if (!string.IsNullOrEmpty(authorizationToken.ToString()))
                return authorizationToken.ToString();

            return "";
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
        protected override UriBuilder GetUriBuilder()
        {
            var ub = Settings.builder;
            // GetHttpMethod here returns PUT, so the GET query branch below does not run and no
            // query string is added.
            var method = GetHttpMethod();

            ub.Path = "api/SpecialAcard/employee/close";

            // If this is a GET request and parameters have been defined, add them to the query
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();

            return ub;
        }
    }
}
