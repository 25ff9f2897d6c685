/*
 * Defines a GET to api/Billing/localization with no parameters, typed on a list of
 * LocalizationRecord.
 */
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetLocalizationsRequest : ApiRequest<List<LocalizationRecord>>
    {

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/Billing/localization";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }

}
