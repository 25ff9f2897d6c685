using PelvoFen.Api.Responses;

namespace PelvoFen.Models
{
    /// <summary>
    /// A break or lunch taken by a work center on a date: the same record as GetBreakResponse.
    /// </summary>
    public class LunchRecord : GetBreakResponse
    {
    }
}
