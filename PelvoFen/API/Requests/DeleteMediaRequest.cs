/*
 * Removes a stored media item by posting its Url to api/timestudy/delete-media, reading a
 * successful reply as a JSON string.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    public class DeleteMediaRequest : ApiRequest<string>
    {
        public string Url { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/delete-media";

            return ub;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
