/*
 * Extends the helper library's GetAcardsByPartRequest so the call uses the token and builder from
 * Settings and is aimed at api/Billing/GetAcardsByPart.
 */
using System;
using PelvoFen.Helpers;
using VelveRiaApiHelper.Models.Response;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetAcardsByPartRequest : VelveRiaApiHelper.Models.Request.GetAcardsByPartRequest
    {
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

            builder.Path = "api/Billing/GetAcardsByPart";

            // GetHttpMethod is inherited here, so the query string is attached only if that
            // inherited method reports GET.
            if (method == HttpMethod.Get)
            {
                builder.Query = this.GetUriBuilderQueryString();
            }

            return builder;
        }
    }
}
