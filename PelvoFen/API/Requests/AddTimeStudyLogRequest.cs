/*
 * Defines a POST to api/timestudy/add-timestudy-log that carries timestudyId, guid and
 * dateEntered, typed on StatusResponse.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class AddTimeStudyLogRequest : ApiRequest<StatusResponse>
    {
        public int timestudyId { get; set; }
        /// <summary>
        /// Held as a String, so no Guid parsing or format check happens here.
        /// </summary>
        public String guid { get; set; }
        public DateTime dateEntered { get; set; }
        
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/timestudy/add-timestudy-log";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
