using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using VelveRiaApiHelper.Models.Request;

namespace VelveRiaApiHelper.Models
{
    /// <summary>
    /// The helper library's entry point: sends a request through the app's shared client and
    /// hands back the helper's own status response.
    /// </summary>
    public static class ApiClient
    {
        public static async Task<StatusResponse<T>> Dispatch<T>(IApiRequest<T> request)
        {
            var response = await PelvoFen.Api.ApiClient.Dispatch(request);
            return new StatusResponse<T>
            {
                StatusCode = response.StatusCode,
                Message = response.Message,
                IsError = response.IsError,
                Content = response.Content
            };
        }
    }
}
