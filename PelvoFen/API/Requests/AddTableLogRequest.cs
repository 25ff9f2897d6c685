/*
 * Defines a POST to api/timestudy/add-tablet-log that carries TabletId, Date, Description and
 * Note, typed on StatusResponse.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;

namespace PelvoFen.API.Requests
{
    public class AddTableLogRequest : ApiRequest<StatusResponse>
    {
        public string TabletId { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// Only Path is changed; the rest of the builder comes from the base method as it is.
        /// </summary>
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/timestudy/add-tablet-log";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
