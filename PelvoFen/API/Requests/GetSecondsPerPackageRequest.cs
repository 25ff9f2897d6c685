/*
 * Describes a POST to the seconds-per-package path under api/timestudy, answered with a
 * SecondsPerPackage. The override keeps whatever the base builder holds and replaces only its
 * path.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class GetSecondsPerPackageRequest : ApiRequest<SecondsPerPackage>
    {
        public int Id { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/secondsperpkg";
            return builder;
        }
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
