/*
 * Holds only an Id; it defines no endpoint and extends nothing.
 */
namespace PelvoFen.Api.Requests
{
    public class GetTimeStudyRequest
    {
        public int Id { get; set; }
    }
}
