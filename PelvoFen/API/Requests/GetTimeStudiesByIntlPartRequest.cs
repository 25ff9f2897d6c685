/*
 * Holds just an IntlPart value; unlike most requests here, it extends nothing.
 */
namespace PelvoFen.Api.Requests
{
    public class GetTimeStudiesByIntlPartRequest
    {
        public string IntlPart { get; set; }
    }
}
