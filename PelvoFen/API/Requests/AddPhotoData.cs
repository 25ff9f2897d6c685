/*
 * Posts a time study's photo bytes with a Guid string to api/timestudy/add-photo-data; the bytes
 * travel as base64 JSON.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using System;

    class AddPhotoData : ApiRequest<GetMediaResponse>
    {
        public int TimestudyId { get; set; }
        public string Guid { get; set; }
        public byte[] StreamData { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/add-photo-data";

            return ub;
        }

    }
}
