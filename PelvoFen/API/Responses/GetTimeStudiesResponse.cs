/*
 * Reply shape holding a list of time studies, extending ApiResult.
 */
namespace PelvoFen.Api.Responses
{
    using PelvoFen.Models;
    using System.Collections.Generic;

    public class GetTimeStudiesResponse : ApiResult
    {
        public List<TimeStudy> TimeStudies { get; set; }
    }
}
