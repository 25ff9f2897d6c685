/*
 * Posts video bytes keyed by Id and a Guid string to api/timestudy/add-video as base64 JSON,
 * reading a success as GetMediaResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    class AddVideoRequest : ApiRequest<GetMediaResponse>
    {
        public int Id { get; set; }
        public byte[] StreamData { get; set; }
        public string Guid { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/add-video";

            return ub;
        }
    }
}
