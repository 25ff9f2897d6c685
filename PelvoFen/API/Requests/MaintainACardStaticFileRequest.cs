/*
 * Describes a POST to the add-static-file path that carries a time study id, a media URL and a
 * delete flag, and expects a TimeStudyMedia back. The same path serves both values of delete.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class MaintainACardStaticFileRequest : ApiRequest<TimeStudyMedia>
    {
        public int timeStudyId { get; set; }
        public string mediaUrl { get; set; }
        public bool delete { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/add-static-file";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
