/*
 * Fetches one time study by Id with GET from api/TimeStudy/timestudybyid, reading an
 * EditTimestudyRequest.
 */
using PelvoFen.Helpers;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly.
    /// </summary>
    class GetTimeStudyByIdRequest : ApiRequest<EditTimestudyRequest>
    {
        public int Id { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/TimeStudy/timestudybyid";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
