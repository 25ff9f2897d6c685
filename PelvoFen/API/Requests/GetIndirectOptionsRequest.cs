/*
 * Defines a GET to api/TimeStudy/indirect-options with no parameters, typed on a list of
 * IndirectOption.
 */
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetIndirectOptionsRequest : ApiRequest<List<IndirectOption>>
    {
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/TimeStudy/indirect-options";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }

}
