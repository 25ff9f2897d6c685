/*
 * Holds only a LineId; it defines no endpoint and extends nothing.
 */
namespace PelvoFen.Api.Requests
{
    public class GetTimeStudyByLineIdRequest
    {
        public int LineId { get; set; }
    }
}
