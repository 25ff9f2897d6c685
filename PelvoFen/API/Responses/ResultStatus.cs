/*
 * Two-valued result flag; Success comes first, so default(ResultStatus) is Success.
 */
namespace PelvoFen.Api.Responses
{
    public enum ResultStatus
    {
        Success,
        Failure
    };
}
