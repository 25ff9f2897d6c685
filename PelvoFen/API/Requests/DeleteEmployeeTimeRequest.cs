namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;

    /// <summary>
    /// Removes an employee time record from an A-card.
    /// </summary>
    public class DeleteEmployeeTimeRequest : ApiRequest<StatusResponse>
    {
        public int EmployeeTimeId { get; set; }

        public int AcardId { get; set; }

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
            // Shared builder; the path set here persists.
            var ub = Settings.builder;
            var method = GetHttpMethod();

            ub.Path = "api/SpecialAcard/employee/delete";

            // If this is a GET request and parameters have been defined, add them to the query
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();

            return ub;
        }
    }

    
}
