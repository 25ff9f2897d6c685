/*
 * An ApiResult that also carries a list of TimeStudyDetail records.
 */
using System.Collections.Generic;
using PelvoFen.Models;

namespace PelvoFen.Api.Responses
{
    public class AddTimestudyDetailResponse : ApiResult
    {
        public List<TimeStudyDetail> TimestudyDetail { get; set; }
    }
}
