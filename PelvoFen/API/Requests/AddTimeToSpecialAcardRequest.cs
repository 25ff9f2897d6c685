namespace PelvoFen.Api.Requests
{
    using PelvoFen.Helpers;
    using VelveRiaApiHelper.Models.Request;
    using System;
    using System.Net.Http;

    /// <summary>
    /// Endpoint and token override for the helper's time request.
    /// </summary>
    public class AddTimeToSpecialAcardRequest : SpecialAcardTimeRequest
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
            // Mutates the shared builder; concurrent requests can see each other's path.
            var ub = Settings.builder;
            var method = GetHttpMethod();

            ub.Path = "api/SpecialAcard/repack/time/add";

            // If this is a GET request and parameters have been defined, add them to the query
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();

            return ub;
        }
    }
}
