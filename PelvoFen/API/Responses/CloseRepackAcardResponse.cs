/*
 * Empty response type with no properties to hold returned data.
 */
namespace PelvoFen.Api.Responses
{
    public class CloseRepackAcardResponse
    {
    }
}
