/*
 * Contract for a request that sends itself over a supplied HttpClient and returns its result
 * wrapped in a StatusResponse.
 */
using PelvoFen.Api.Responses;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelvoFen.Api.Requests
{
    public interface IApiRequest<T>
    {
        Task<StatusResponse<T>> Dispatch(HttpClient client, CancellationToken token);
    }
}
