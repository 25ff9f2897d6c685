/*
 * Works like the array version, but param is a single string and the path is
 * acardbillingfullstring. Both expect a ValidatedACards answer and use POST.
 */
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class ValidateACardFullStringRequest : ApiRequest<ValidatedACards>
    {
        public string param { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = "/api/billing/acardbillingfullstring";          
            return builder;
        }
        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
