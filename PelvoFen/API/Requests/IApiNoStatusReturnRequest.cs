/*
 * Contract for a request that sends itself over a supplied HttpClient and returns its result
 * directly, with no status wrapper.
 */
using PelvoFen.Api.Responses;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelvoFen.Api.Requests
{
    public interface IApiNoStatusReturnRequest<T>
    {
        Task<T> Dispatch(HttpClient client, CancellationToken token);
    }
}
