/*
 * Sends a list of time study detail rows to the update-detail endpoint and expects an
 * AddTimestudyDetailResponse. Only the path is overridden, so the verb is the base class default.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    class UpdateTimestudyDetailRequest : ApiRequest<AddTimestudyDetailResponse>
    {
        public List<TimeStudyDetail> TimestudyDetail { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/update-detail";
            return builder;
        }
    }
}
