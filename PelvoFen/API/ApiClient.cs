/*
 * The Dispatch extension hands each request the single HttpClient that the static constructor
 * builds once, and every call shares that client.
 */
using System.Threading;
using System.Threading.Tasks;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using System.Net.Http;
using Newtonsoft.Json;

namespace PelvoFen.Api
{
    public static class ApiClient
    {
        private static readonly HttpClient Client;

        static ApiClient()
        {
            Client = new HttpClient();
        }

        public static Task<StatusResponse<T>> Dispatch<T>(this IApiRequest<T> request,
            CancellationToken? cancelToken = null)
        {
            // A null token becomes CancellationToken.None, so the request always receives a token,
            // one that never signals.
            return cancelToken == null
                ? request.Dispatch(Client, CancellationToken.None)
                : request.Dispatch(Client, cancelToken.Value);
        }     
    }
}
