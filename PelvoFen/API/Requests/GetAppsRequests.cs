/*
 * Defines a GET to api/app with no parameters, typed on a list of Models.Apps.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetAppsRequests : ApiRequest<List<Models.Apps>>
    {
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/app";

            return builder;
        }

        /// <summary>
        /// GET, since there are no properties to carry.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
