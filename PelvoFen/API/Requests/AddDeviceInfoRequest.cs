/*
 * Defines a POST to api/account/device-info that carries DeviceId and Data, typed on DeviceInfo.
 * GetDeviceInfoRequest uses the same path with GET.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class AddDeviceInfoRequest : ApiRequest<DeviceInfo>
    {
        public string DeviceId { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// Assigning Path replaces the base builder's whole path rather than appending to it.
        /// </summary>
        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/account/device-info";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
