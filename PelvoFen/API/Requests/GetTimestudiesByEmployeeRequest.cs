/*
 * Describes a POST to the get-by-employee path, carrying id and expecting a list of
 * TimestudiesByEmployee. Unlike its siblings, the class has no access modifier, so it is internal
 * to its assembly.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    class GetTimestudiesByEmployeeRequest : ApiRequest<List<TimestudiesByEmployee>>
    {
        public int id { get; set; }
        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/TimeStudy/get-by-employee";
            return builder;
        }
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
