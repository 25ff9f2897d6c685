/*
 * An ApiResult that also carries a single TimeStudyMedia item.
 */
using PelvoFen.Models;

namespace PelvoFen.Api.Responses
{
    public class GetMediaResponse : ApiResult
    {
        public TimeStudyMedia Media { get; set; }
    }
}
