/*
 * Describes a POST to the timestudy-by-part-and-date path, carrying IntlPart and Date and
 * expecting a list of EditTimestudyRequest objects back. The path replaces the base builder's
 * path, and scheme and host stay as given.
 */
using System;
using System.Collections.Generic;
using PelvoFen.Api.Requests;

namespace PelvoFen.API.Requests
{
    public class GetTimeStudyPartDateRequest : ApiRequest<List<EditTimestudyRequest>>
    {
        public string IntlPart { get; set; }
        public DateTime Date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/TimeStudy/timestudy-by-part-and-date";
            return builder;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Post;
        }
    }
}
