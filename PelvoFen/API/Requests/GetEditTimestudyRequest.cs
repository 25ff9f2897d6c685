/*
 * Loads a time study for editing with POST to api/timestudy/edit, identified by Id, and reads the
 * reply as EditTimestudyRequest.
 */
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetEditTimestudyRequest : ApiRequest<EditTimestudyRequest>
    {
        public int Id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/edit";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
