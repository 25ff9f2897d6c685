namespace PelvoFen.Api.Requests
{    
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using System;
    using System.Net.Http;
    /// <summary>
    /// Links an A-card to an employee time record; the body is the JSON of this object.
    /// </summary>
    public class AddAcardToEmployeeTimeRequest : ApiRequest<StatusResponse>
    {
        public int EmployeeTimeId { get; set; }

        public int AcardId { get; set; }

        protected override string GetAuthToken()
        {
            // Throws if the stored token is null, since ToString is called on it.
            object authorizationToken = Settings.GetAuthToken();
            // if not null, return token
            if (!string.IsNullOrEmpty(authorizationToken.ToString()))
                return authorizationToken.ToString();

            return "";
        }

        protected override UriBuilder GetUriBuilder()
        {
            // Settings.builder is a shared instance, so this path overwrites whatever the last
            // request set there.
            var ub = Settings.builder;
            var method = GetHttpMethod();

            ub.Path = "api/SpecialAcard/repack/add";

            // If this is a GET request and parameters have been defined, add them to the query
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();

            return ub;
        }
    }

    
}
