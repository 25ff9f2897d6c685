/*
 * Describes a POST to the billing acardbillingfullarray path that sends a list of strings in param
 * and expects ValidatedACards. The string version sends one string to a different path.
 */
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class ValidateACardFullArrayRequest : ApiRequest<ValidatedACards>
    {
        public List<string> param { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "/api/billing/acardbillingfullarray";
            return builder;
        }
        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
