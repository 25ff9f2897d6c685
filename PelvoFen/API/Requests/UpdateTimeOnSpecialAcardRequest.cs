/*
 * Sends updated time for a special repack record with PUT. It overrides token, verb and URI so
 * that all three come from its own code and Settings rather than from its base class defaults.
 */
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Request;
using VelveRiaApiHelper.Models.Response;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class UpdateTimeOnSpecialAcardRequest: SpecialAcardTimeRequest
    {
        /// <summary>
        /// Returns the token's string form, or an empty string when that form is empty.
        /// </summary>
        protected override string GetAuthToken()
        {
            var authToken = Settings.GetAuthToken();
            if (!string.IsNullOrEmpty(authToken.ToString()))
            {
                return authToken.ToString();
            }
            return "";
        }
        
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
        protected override System.UriBuilder GetUriBuilder()
        {
            // Starts from Settings.builder rather than from a base GetUriBuilder.
            var builder = Settings.builder;
            var httpVerb = GetHttpMethod();
            builder.Path = "api/SpecialAcard/repack/time/update";
            // GetHttpMethod returns Put, so this branch is skipped and no query string is set
            // here.
            if (httpVerb == HttpMethod.Get)
            {
                builder.Query = GetUriBuilderQueryString();
            }
            return builder;
        }
    }
}
