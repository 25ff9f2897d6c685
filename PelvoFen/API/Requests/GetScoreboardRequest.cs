/*
 * Defines a POST to api/incentive that carries IntlPart and Date, typed on a list of Scoreboard.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetScoreboardRequest : ApiRequest<List<Scoreboard>>
    {
        public string IntlPart { get; set; }
        public DateTime Date { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/incentive";

            return builder;
        }

        /// <summary>
        /// A POST, with both IntlPart and Date as properties.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }

    }

}
