/*
 * An ApiResult that also carries a single TimeStudy.
 */
using PelvoFen.Models;

namespace PelvoFen.Api.Responses
{
    public class GetTimeStudyResponse : ApiResult
    {
        public TimeStudy TimeStudy { get; set; }
    }
}
