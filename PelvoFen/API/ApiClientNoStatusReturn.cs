/*
 * Dispatches requests that return a bare result, giving each the one HttpClient built by the
 * static constructor and CancellationToken.None, so these calls cannot be cancelled.
 */
using PelvoFen.Api.Requests;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelvoFen.Api
{
    public static class ApiClientNoStatusReturn
    {
        private static readonly HttpClient Client;

        static ApiClientNoStatusReturn()
        {
            Client = new HttpClient();
        }

        public static Task<T> Dispatch<T>(this IApiNoStatusReturnRequest<T> request)
        {
            return request.Dispatch(Client, CancellationToken.None);
        }
    }
}
