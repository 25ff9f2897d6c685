/*
 * Posts a list of time study details as JSON to api/timestudy/add-detail and reads a success as
 * AddTimestudyDetailResponse.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Models;
    using System;
    using System.Collections.Generic;

    class AddTimestudyDetailRequest : ApiRequest<AddTimestudyDetailResponse>
    {
        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/add-detail";

            return ub;
        }

        /// <summary>
        /// Starts empty rather than null, so the body carries [] when nothing is added.
        /// </summary>
        public List<TimeStudyDetail> TimestudyDetail { get; set; } = new List<TimeStudyDetail>();
    }
}
