using PelvoFen.Api.Responses;
using PelvoFen.Api.ViewModels;
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Request;
using System;
using System.Net.Http;
using System.Security.Principal;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Creates an employee time record for a repack A-card.
    /// </summary>
    public class CreateEmployeeTimeRequest : VelveRiaApiHelper.Models.Request.CreateEmployeeTimeRequest
    {
        protected override string GetAuthToken()
        {
            object authorizationToken = Settings.GetAuthToken();
            // if not null, return token
            if (!string.IsNullOrEmpty(authorizationToken.ToString()))
                return authorizationToken.ToString();

            return "";
        }

        protected override UriBuilder GetUriBuilder()
        {
            // Shared builder, so this path overwrites the previous request's.
            var ub = Settings.builder;
            var method = GetHttpMethod();

            ub.Path = "api/SpecialAcard/employee/new";

            // If this is a GET request and parameters have been defined, add them to the query
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();
            
            return ub;
        }
    }
}
