/*
 * Posts a time study's video bytes with a Guid string to api/timestudy/add-video-data; the bytes
 * travel as base64 JSON.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    class AddVideoData : ApiRequest<GetMediaResponse>
    {
        public int TimestudyId { get; set; }
        public string Guid { get; set; }
        public byte[] StreamData { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/add-video-data";

            return ub;
        }

    }
}
